/*
 * Turns the object to face the direction its Moveable reports and sets the Animator's "Running"
 * flag from whether movement happened this frame. When a straight move was stopped by a bomb in
 * the adjacent tile in that direction, the object faces the bomb even though it did not move.
 */
using UnityEngine;

[RequireComponent (typeof (Moveable))]
public class MoveableAnimation : MonoBehaviour
{
	public Moveable movement;
	public Animator animator;
	private MapGeneration map;

	/// <summary>
	/// LateUpdate runs after every Update, so the Moveable has already finished this frame's
	/// movement.
	/// </summary>
	public void LateUpdate ()
	{
		Direction actualDirection = movement.GetActualDirection ();

		// A blocked move leaves the position unchanged, so the reported direction would not point
		// at the bomb; this block turns the object to face it.
		if (movement.CollidedWithBomb) {

			if (map == null) {
				map = MapGeneration.Instance;
			}

			Tile currentTile = movement.GetCurrentMainTile ();
			if (currentTile == null)
				return;
			
			Tile tileAbove = MapGeneration.Instance.GetTileAbove (currentTile);
			Tile tileLeft = MapGeneration.Instance.GetTileToTheLeft (currentTile);
			Tile tileRight = MapGeneration.Instance.GetTileToTheRight (currentTile);
			Tile tileDown = MapGeneration.Instance.GetTileBelow (currentTile);

			if (tileAbove == movement.CollidedWithBomb && movement.IntendedMovememnt == Movement.MoveUp) {
				actualDirection = Direction.Up;
			} else if (tileDown == movement.CollidedWithBomb && movement.IntendedMovememnt == Movement.MoveDown) {
				actualDirection = Direction.Down;
			} else if (tileLeft == movement.CollidedWithBomb && movement.IntendedMovememnt == Movement.MoveLeft) {
				actualDirection = Direction.Left;
			} else if (tileRight == movement.CollidedWithBomb && movement.IntendedMovememnt == Movement.MoveRight) {
				actualDirection = Direction.Right;
			}
		}

		// None leaves the rotation unchanged, so the object keeps its last facing when it stops.
		switch (actualDirection) {
		case Direction.Up:
			this.gameObject.transform.rotation = Quaternion.Euler (0, 0, 0);
			break;
		case (Direction.Down):
			this.gameObject.transform.rotation = Quaternion.Euler (0, -180, 0);
			break;
		case (Direction.Left):
			this.gameObject.transform.rotation = Quaternion.Euler (0, -90, 0);
			break;
		case (Direction.Right):
			this.gameObject.transform.rotation = Quaternion.Euler (0, 90, 0);
			break;
		case (Direction.None):
			
			break;
		}

		if (animator != null) {

			if (!movement.movementOccuring) {
					animator.SetBool ("Running", false);
			}
			else
			{
				animator.SetBool ("Running", true);
			}

		}

	}
}
