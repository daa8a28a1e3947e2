/*
 * Moves a game object across a tile grid each frame and keeps the grid's tiles informed of where
 * it is. Callers set a movement with MoveUp/Down/Left/Right, Stop or a Jump method, and that state
 * persists until changed. Each Update unregisters the object from its tile and re-registers it,
 * then runs TryMovemement, which steps straight moves by moveSpeed, slides around blocked corners
 * or blends jumps over time. It then registers the object on its new tile and starts or stops the
 * move sound. A blocked move can fall back to the last move that succeeded, provided that move is
 * not its opposite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// TryMovemement dispatches on this value: the four Move values step the position every frame, the
/// Jump values and JumpOff blend between two stored points, and Stopped falls to the default case
/// and leaves the position alone.
/// </summary>
public enum Movement
{
	MoveUp, MoveDown, MoveLeft, MoveRight, JumpUp, JumpDown, JumpLeft, JumpRight, JumpOff, Stopped
};

public enum Direction
{
	Up, Down, Left, Right, None, All
};



public class Moveable : MonoBehaviour
{
	/// <summary>
	/// Selects which tile registry UpdateCurrentTiles and RemoveAll use: bomb, entity or item.
	/// </summary>
	public enum MoveableType
	{
		Entity, Bomb, Item
	}

	public AudioSource moveAudioSource;

	/// <summary>
	/// Tile found by rounding the position; while it is null, TryMovemement refuses every movement.
	/// </summary>
	public Tile currentMainTile;
	/// <summary>
	/// Neighbouring tile the object also overlaps, or the main tile itself when it sits exactly on
	/// one tile.
	/// </summary>
	public Tile currentSecondaryTile;
	private MapGeneration map;
	/// <summary>
	/// Units per second, multiplied by Time.deltaTime; at the default 2.0 and 60 frames per second
	/// each step is about 0.033.
	/// </summary>
	public float moveSpeed = 2.0f;
	/// <summary>
	/// Largest offset from a free neighbour at which a blocked move turns into a slide around the
	/// corner.
	/// </summary>
	public float slideHelper = 0.8f;
	/// <summary>
	/// Distance at which the cross axis snaps onto the target tile instead of easing toward it.
	/// </summary>
	public float arriveThreshold = 0.03f;
	/// <summary>
	/// Set when this frame's blocked tile holds a bomb and cleared at the start of every Update, so
	/// it only describes the current frame.
	/// </summary>
	private Tile collidedWithBomb;
	/// <summary>
	/// Tiles that blocked movement this frame, without duplicates; Update clears the list before
	/// moving.
	/// </summary>
	private List<Tile> collidedWithList = new List<Tile>();

	/// <summary>
	/// Position recorded by UpdateCurrentTiles before the move; UpdateActualDirection measures
	/// displacement from it.
	/// </summary>
	private Vector3 oldPosition;
	private Direction actualDirection;
	/// <summary>
	/// Movement requested by callers, kept from frame to frame until a Move, Jump or Stop call or a
	/// finished jump changes it.
	/// </summary>
	private Movement movementState = Movement.Stopped;
	/// <summary>
	/// Copy of movementState taken at the start of each Update, before a fallback can replace it.
	/// </summary>
	private Movement intendedMovmement;
	/// <summary>
	/// Last straight move that reached a free tile or the edge, used as the fallback when the
	/// requested move is blocked.
	/// </summary>
	private Movement lastGoodMovement = Movement.Stopped;
	public bool stopOnCollision = true;

	/// <summary>
	/// Reset to true every Update and set false when nothing could move or a jump ends; drives the
	/// move sound and the animator.
	/// </summary>
	public bool movementOccuring = true;

	private Vector3 jumpFrom;
	private Vector3 jumpTo;

	private float jumpTime;
	private float jumpCurrentTime;

	public bool canFallOffEdge;

	[BitMaskAttribute (typeof (Collision))]
	public Collision collidesWith;
	[BitMaskAttribute (typeof (Collision))]
	public Collision collideType;

	public MoveableType moveableType;

	/// <summary>
	/// Captured in Start so ResetDefaults can undo runtime speed changes.
	/// </summary>
	private float defaultMoveSpeed;

	private bool sliding;

	public Tile CollidedWithBomb {
		get {
			return collidedWithBomb;
		}
	}

	public List<Tile> CollidedWithList {
		get {
			return collidedWithList;
		}
	}

	public bool Sliding {
		get {
			return sliding;
		}
	}

	public Movement IntendedMovememnt {
		get {
			return intendedMovmement;
		}
	}

	public Tile DefaultMoveSpeed {
		get {
			return collidedWithBomb;
		}
	}

	public Direction GetActualDirection ()
	{
		return actualDirection;
	}

	/// <summary>
	/// Clears state and tile references without removing the object from its tile's registry;
	/// RemoveAll does that part.
	/// </summary>
	public void Reset ()
	{
		currentMainTile = null;
		currentSecondaryTile = null;
		movementState = Movement.Stopped;
		lastGoodMovement = Movement.Stopped;
		collidedWithBomb = null;
		jumpCurrentTime = 0;
	}

	/// <summary>
	/// Keeps the list free of duplicates when several checks hit the same tile in one frame.
	/// </summary>
	void AddTileToCollidedWith (Tile tile)
	{
		if (!collidedWithList.Contains (tile))
			CollidedWithList.Add (tile);
	}

	/// <summary>
	/// Axes are tested in order, so a later match wins: moving from (1, 0, 1) to (1.1, 0, 1.05)
	/// first gives Right, then Up. If the position did not change, the previous direction stays
	/// unless the intended movement is a jump or Stopped.
	/// </summary>
	public void UpdateActualDirection ()
	{
		Direction tempActualDirection = Direction.None;

		if (oldPosition.x > this.gameObject.transform.position.x) {
			actualDirection = Direction.Left;
			tempActualDirection = actualDirection;
		}
		if (oldPosition.x < this.gameObject.transform.position.x) {
			actualDirection = Direction.Right;
			tempActualDirection = actualDirection;
		}
		if (oldPosition.z > this.gameObject.transform.position.z) {
			actualDirection = Direction.Down;
			tempActualDirection = actualDirection;
		}
		if (oldPosition.z < this.gameObject.transform.position.z) {
			actualDirection = Direction.Up;
			tempActualDirection = actualDirection;
		}
		// Only upward displacement gives way to the intended straight move, so a slide that pushes
		// the object up while it walks left still reports Left.
		if (tempActualDirection == Direction.Up) {
			if (intendedMovmement == Movement.MoveLeft)
				actualDirection = Direction.Left;
			if (intendedMovmement == Movement.MoveRight)
				actualDirection = Direction.Right;
			if (intendedMovmement == Movement.MoveUp)
				actualDirection = Direction.Up;
			if (intendedMovmement == Movement.MoveDown)
				actualDirection = Direction.Down;
		}
		// Jumps report their intended direction whatever the displacement this frame.
		if (intendedMovmement == Movement.JumpUp) {
			actualDirection = Direction.Up;
		}
		if (intendedMovmement == Movement.JumpDown) {
			actualDirection = Direction.Down;
		}
		if (intendedMovmement == Movement.JumpLeft) {
			actualDirection = Direction.Left;
		}
		if (intendedMovmement == Movement.JumpRight) {
			actualDirection = Direction.Right;
		}
		if (intendedMovmement == Movement.Stopped) {
			actualDirection = Direction.None;
		}
	}

	public Movement MovementState {
		get {
			return movementState;
		}
		set {
			movementState = value;
		}
	}

	/// <summary>
	/// Calling Update here registers the object on a tile at once instead of waiting a frame;
	/// moveSpeed is read afterwards, so a speed set before Start becomes the default.
	/// </summary>
	void Start ()
	{
		map = MapGeneration.Instance;
		Update ();

		defaultMoveSpeed = moveSpeed;
	}

	public void ResetDefaults ()
	{
		moveSpeed = defaultMoveSpeed;
	}

	public Tile GetCurrentMainTile ()
	{
		return currentMainTile;
	}

	public Tile GetCurrentSecondaryTile ()
	{
		return currentSecondaryTile;
	}

	void Update ()
	{
		// Collision records describe only the current frame, so they are cleared before any move
		// is tried.
		collidedWithList.Clear ();

		if (map == null) {
			map = MapGeneration.Instance;
		}

		// This first call sets oldPosition and the current tiles from the pre-move position that
		// the movement code reads.
		UpdateCurrentTiles ();

		// The timer advances before TryMovemement so GetJumpPercentage sees this frame's time;
		// JumpOff is included here even though IsJumping leaves it out.
		if (IsJumping () || movementState == Movement.JumpOff)
			jumpCurrentTime += Time.deltaTime;


		collidedWithBomb = null;

		intendedMovmement = movementState;

		// Here oldPosition still equals the position, so only the overrides based on intended
		// movement can change the direction.
		UpdateActualDirection ();

		movementOccuring = true;

		Movement lastMovement = MovementState;

		// TryMovemement returns false only when a straight move is blocked and no slide exists.
		// Example: MoveLeft is blocked and lastGoodMovement is MoveUp, so MoveUp is tried and, if
		// it moves, becomes the new state; if lastGoodMovement were MoveRight, the object stops.
		if (!TryMovemement (MovementState)) {
			if (IsLastGoodMovemementValid (lastMovement, lastGoodMovement)) {
				if (!TryMovemement (lastGoodMovement)) {
					movementOccuring = false;
				} else {
					MovementState = lastGoodMovement;
				}
			} else {
				movementOccuring = false;
			}

		}
		// Registers the object on the tile it reached this frame and records the post-move
		// position.
		UpdateCurrentTiles ();


		// Stopped also returns true from TryMovemement, so the state is checked as well to keep
		// the sound off while standing still.
		if (movementOccuring && MovementState != Movement.Stopped) {

			if (moveAudioSource != null && !moveAudioSource.isPlaying) {
				moveAudioSource.Play ();
			}
		} else {
			
			if (moveAudioSource != null) {
				moveAudioSource.Stop ();
			}
		}
	}

	/// <summary>
	/// Returns false only when the two movements point in opposite directions along the same axis,
	/// which keeps the fallback from reversing the object.
	/// </summary>
	bool IsLastGoodMovemementValid (Movement movement, Movement lastMovement)
	{
		if (lastMovement == Movement.MoveUp && movement == Movement.MoveDown)
			return false;
		if (lastMovement == Movement.MoveDown && movement == Movement.MoveUp)
			return false;
		if (lastMovement == Movement.MoveLeft && movement == Movement.MoveRight)
			return false;
		if (lastMovement == Movement.MoveRight && movement == Movement.MoveLeft)
			return false;
		
		return true;
	}

	/// <summary>
	/// Performs one frame of the given movement. It returns false for a null main tile or a blocked
	/// straight move with no slide, and true in every other case, including Stopped and jumps.
	/// </summary>
	bool TryMovemement (Movement movemement)
	{
		Tile tempMoveTile;

		float x = 0;
		float z = 0;

		bool moved = true;

		if (currentMainTile == null)
			return false; 	

		
		// The probe sits half a unit ahead of the new position, so the next tile is checked once
		// the leading edge crosses the boundary. At z 3.2 a step gives 3.167 and a probe at 2.667,
		// which rounds to 3, the current tile; at z 2.95 the probe rounds to 2.
		switch (movemement) {
		case (Movement.MoveDown):
			
			x = this.gameObject.transform.position.x;
			z = this.gameObject.transform.position.z - moveSpeed * Time.deltaTime;

			tempMoveTile = GetFutureTile (this.gameObject.transform.position.x, z - 0.5f); 

			// With no tile ahead, the object moves off the grid only if canFallOffEdge; otherwise
			// nothing is written and it stays put.
			if (tempMoveTile == null) {
				if (canFallOffEdge) {
					this.gameObject.transform.position = new Vector3 (x, this.gameObject.transform.position.y, z);
					lastGoodMovement = movemement;
				}
			} else if (tempMoveTile != currentMainTile) {
				
				// Blocked: the tile is recorded, z is held at the current tile's r, and a slide
				// toward a free side column is tried.
				if (!tempMoveTile.IsFree (this)) {
					AddTileToCollidedWith (tempMoveTile);

					if (tempMoveTile.HasBomb ()) {
						this.collidedWithBomb = tempMoveTile;
					}
				
					z = currentMainTile.r;
				
					bool flag1 = false;
					bool flag2 = false;

					Tile tempNextMoveLeftTile = null;
					Tile tempNextMoveRightTile = null;
				

					// A slide needs the side tile and the tile below it to be free, and the side
					// tile's c within slideHelper of x; with c at 5 and x at 4.3, the gap of 0.7
					// is under the default 0.8. Max and Min stop x at the target tile instead of
					// passing it.
					Tile tileToTheLeft = map.GetTileToTheLeft (currentMainTile);
					if (tileToTheLeft != null && tileToTheLeft.IsFree (this) && Mathf.Abs (tileToTheLeft.c - x) < slideHelper) {
						tempNextMoveLeftTile = map.GetTileBelow (tileToTheLeft);
					
						if (tempNextMoveLeftTile.IsFree (this)) {
							flag1 = true;
							x = Mathf.Max (this.gameObject.transform.position.x - moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.x);
							sliding = true;
						}
					}

					Tile tileToTheRight = map.GetTileToTheRight (currentMainTile);
					if (tileToTheRight != null && tileToTheRight.IsFree (this) && Mathf.Abs (tileToTheRight.c - x) < slideHelper) {
						tempNextMoveRightTile = map.GetTileBelow (tileToTheRight);
						if (tempNextMoveRightTile.IsFree (this)) {
							flag2 = true;
							x = Mathf.Min (this.gameObject.transform.position.x + moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.x);
							sliding = true;
						}
					}

					// When both sides qualify, the nearer column wins: if the left target is
					// farther from x, the object slides right.
					if (flag1 && flag2) {
						
						if (Mathf.Abs (tempNextMoveLeftTile.c - this.gameObject.transform.position.x) > Mathf.Abs (tempNextMoveRightTile.c - this.gameObject.transform.position.x)) {
							x = Mathf.Min (this.gameObject.transform.position.x + moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.x);
						} else {
							x = Mathf.Max (this.gameObject.transform.position.x - moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.x);
						}
					}


					// No slide is possible, so the move fails and Update may try the fallback.
					if (!flag1 && !flag2) {
						sliding = false;
						moved = false;
					}


				} else {
					sliding = false;
					lastGoodMovement = movemement;
					if (Mathf.Abs (this.gameObject.transform.position.x - tempMoveTile.c) < arriveThreshold)
						x = tempMoveTile.c; else {
						z = currentMainTile.r;
						if (this.gameObject.transform.position.x < tempMoveTile.c)
							x = Mathf.Min (this.gameObject.transform.position.x + moveSpeed * Time.deltaTime, tempMoveTile.c);
						else
							x = Mathf.Max (this.gameObject.transform.position.x - moveSpeed * Time.deltaTime, tempMoveTile.c);					
						Tile futureTile = GetFutureTile (x, z);
						
						// If the eased position lands on a tile that is not free, x returns to the
						// current tile's c and the tile is recorded.
						if (!futureTile.IsFree (this)) {
							AddTileToCollidedWith (tempMoveTile);
							x = currentMainTile.c;
						}
					}
				}
	
				this.gameObject.transform.position = new Vector3 (x, this.gameObject.transform.position.y, z);
			} else {
				// The probe is still inside the current tile, so the object moves with no checks.
				this.gameObject.transform.position = new Vector3 (x, this.gameObject.transform.position.y, z);
			}
			
			UpdateActualDirection ();
			
			break;
		// Mirrors MoveDown, with the probe half a unit ahead in +z and tiles above used for
		// slides. A null tile ahead writes no position, so the object cannot leave the grid this
		// way.
		case (Movement.MoveUp):
			
			x = this.gameObject.transform.position.x;
			z = this.gameObject.transform.position.z + moveSpeed * Time.deltaTime;
			
			tempMoveTile = GetFutureTile (this.gameObject.transform.position.x, z + 0.5f); 
			
			if (tempMoveTile != currentMainTile && tempMoveTile != null) {
			
				// When falling off is allowed and the tile ahead is absent from the world, every
				// check is skipped and the object moves straight on.
				if (canFallOffEdge && !tempMoveTile.existsInWorld) 
				{
				}
				else
				{

					if (!tempMoveTile.IsFree (this)) {
						AddTileToCollidedWith (tempMoveTile);
						if (tempMoveTile.HasBomb ()) {
							this.collidedWithBomb = tempMoveTile;
						}
				
						z = currentMainTile.r;

						bool flag1 = false;
						bool flag2 = false;
				
						Tile tempNextMoveLeftTile = null;
						Tile tempNextMoveRightTile = null;
				
				
						Tile tileToTheLeft = map.GetTileToTheLeft (currentMainTile);
						if (tileToTheLeft != null && tileToTheLeft.IsFree (this) && Mathf.Abs (tileToTheLeft.c - x) < slideHelper) {
							tempNextMoveLeftTile = map.GetTileAbove (tileToTheLeft);
							if (tempNextMoveLeftTile.IsFree (this)) {
								sliding = true;
								flag1 = true;
						
								x = Mathf.Max (this.gameObject.transform.position.x - moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.x);
							}
						}
				
						Tile tileToTheRight = map.GetTileToTheRight (currentMainTile);
						if (tileToTheRight != null && tileToTheRight.IsFree (this) && Mathf.Abs (tileToTheRight.c - x) < slideHelper) {
							tempNextMoveRightTile = map.GetTileAbove (tileToTheRight);
							if (tempNextMoveRightTile.IsFree (this)) {
								sliding = true;
								flag2 = true;
						
								x = Mathf.Min (this.gameObject.transform.position.x + moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.x);
							}
						}

						if (flag1 && flag2) {
					
							if (Mathf.Abs (tempNextMoveLeftTile.c - this.gameObject.transform.position.x) > Mathf.Abs (tempNextMoveRightTile.c - this.gameObject.transform.position.x)) {
								x = Mathf.Min (this.gameObject.transform.position.x + moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.x);
							} else {
								x = Mathf.Max (this.gameObject.transform.position.x - moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.x);
							}
						}

						if (!flag1 && !flag2) {
							sliding = false;
							moved = false;
						}
				
					} else {
						lastGoodMovement = movemement;
						sliding = false;
						if (Mathf.Abs (this.gameObject.transform.position.x - tempMoveTile.c) < arriveThreshold)
							x = tempMoveTile.c;
						else {
							z = currentMainTile.r;
							if (this.gameObject.transform.position.x < tempMoveTile.c)
								x = Mathf.Min (this.gameObject.transform.position.x + moveSpeed * Time.deltaTime, tempMoveTile.c);
							else
								x = Mathf.Max (this.gameObject.transform.position.x - moveSpeed * Time.deltaTime, tempMoveTile.c);					
							Tile futureTile = GetFutureTile (x, z);
						
							if (!futureTile.IsFree (this)) {
								AddTileToCollidedWith (tempMoveTile);
								x = currentMainTile.c;
							}
						}
					}
				}
			}
			
			if (tempMoveTile != null)
				this.gameObject.transform.position = new Vector3 (x, this.gameObject.transform.position.y, z);
			
			UpdateActualDirection ();
			
			break;
		// Same scheme with the axes swapped: x is stepped and probed, z is held at the current
		// tile's r, and slides follow the tiles below and above into the column to the left.
		case (Movement.MoveLeft):
			
			x = this.gameObject.transform.position.x - moveSpeed * Time.deltaTime;
			z = this.gameObject.transform.position.z;
			
			tempMoveTile = GetFutureTile (x - 0.5f, this.gameObject.transform.position.z); 
			
			if (tempMoveTile != currentMainTile && tempMoveTile != null) {

				if (canFallOffEdge && !tempMoveTile.existsInWorld) 
				{
				}
				else
				{
					if (!tempMoveTile.IsFree (this)) {
						// Blocked: x is held at the current tile's c while a slide along z is
						// tried.
						x = currentMainTile.c;

						bool flag1 = false;
						bool flag2 = false;

						AddTileToCollidedWith (tempMoveTile);
						if (tempMoveTile.HasBomb ())
						{
							this.collidedWithBomb = tempMoveTile;
						}
						
						Tile tempNextMoveLeftTile = null;
						Tile tempNextMoveRightTile = null;
						
						
						// Slide down needs the tile below and the tile to its left to be free,
						// with that tile's r within slideHelper of z.
						Tile tileBellow = map.GetTileBelow (currentMainTile);
						if (tileBellow != null && tileBellow.IsFree (this) && Mathf.Abs (tileBellow.r - z) < slideHelper) {
							tempNextMoveLeftTile = map.GetTileToTheLeft (tileBellow);
							if (tempNextMoveLeftTile.IsFree (this)) {
								sliding = true;
								flag1 = true;
								
								z = Mathf.Max (this.gameObject.transform.position.z - moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.z);
							}
						}
						
						Tile tileAbove = map.GetTileAbove (currentMainTile);
						if (tileAbove != null && tileAbove.IsFree (this) && Mathf.Abs (tileAbove.r - z) < slideHelper) {
							tempNextMoveRightTile = map.GetTileToTheLeft (tileAbove);
							if (tempNextMoveRightTile.IsFree (this)) {
								sliding = true;
								flag2 = true;
								
								z = Mathf.Min (this.gameObject.transform.position.z + moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.z);
							}
						}
						
						if (flag1 && flag2) {
							
							if (Mathf.Abs (tempNextMoveRightTile.r - this.gameObject.transform.position.z) > Mathf.Abs (tempNextMoveLeftTile.r - this.gameObject.transform.position.z)) {
								z = Mathf.Min (this.gameObject.transform.position.z + moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.z);
							} else {
								z = Mathf.Max (this.gameObject.transform.position.z - moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.z);
							}
						}
						
						
						if (!flag1 && !flag2) {
							sliding = false;
							moved = false;
						}

					} else {
						sliding = false;
						lastGoodMovement = movemement;

						// Free tile ahead: x advances only once z has snapped to the tile's r;
						// until then z eases toward the tile's position.
						if (Mathf.Abs (this.gameObject.transform.position.z - tempMoveTile.r) < arriveThreshold)
							z = tempMoveTile.r;
						else {
							x = currentMainTile.c;
							if (this.gameObject.transform.position.z < tempMoveTile.r)
								z = Mathf.Min (this.gameObject.transform.position.z + moveSpeed * Time.deltaTime, tempMoveTile.transform.position.z);
							else
								z = Mathf.Max (this.gameObject.transform.position.z - moveSpeed * Time.deltaTime, tempMoveTile.transform.position.z);						 
							Tile futureTile = GetFutureTile (x, z);
							
							if (!futureTile.IsFree (this)) {
								AddTileToCollidedWith (tempMoveTile);
								z = currentMainTile.r;
							}
						}
					}
				}
			}
			
			if (tempMoveTile != null)
				this.gameObject.transform.position = new Vector3 (x, this.gameObject.transform.position.y, z);
			
			UpdateActualDirection ();
			
			break;
		// Same scheme as MoveLeft, with the probe at +0.5 in x and slide targets taken to the
		// right of the tiles below and above.
		case (Movement.MoveRight):
			
			x = this.gameObject.transform.position.x + moveSpeed * Time.deltaTime;
			z = this.gameObject.transform.position.z;
			
			tempMoveTile = GetFutureTile (x + 0.5f, this.gameObject.transform.position.z); 
			
			if (tempMoveTile != null && currentMainTile != null && tempMoveTile != currentMainTile) {

				if (canFallOffEdge && !tempMoveTile.existsInWorld) 
				{
				}
				else
				{
					if (!tempMoveTile.IsFree (this)) {
						x = currentMainTile.c;

						bool flag1 = false;
						bool flag2 = false;
					
						AddTileToCollidedWith (tempMoveTile);

						if (tempMoveTile.HasBomb ())
						{
							this.collidedWithBomb = tempMoveTile;
						}
					
						Tile tempNextMoveLeftTile = null;
						Tile tempNextMoveRightTile = null;
					
					
						Tile tileBellow = map.GetTileBelow (currentMainTile);
						if (tileBellow != null && tileBellow.IsFree (this) && Mathf.Abs (tileBellow.r - z) < slideHelper) {
							tempNextMoveLeftTile = map.GetTileToTheRight (tileBellow);
							if (tempNextMoveLeftTile.IsFree (this)) {
								sliding = true;
								flag1 = true;
							
								z = Mathf.Max (this.gameObject.transform.position.z - moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.z);
							}
						}
					
						Tile tileAbove = map.GetTileAbove (currentMainTile);
						if (tileAbove != null && tileAbove.IsFree (this) && Mathf.Abs (tileAbove.r - z) < slideHelper) {
							tempNextMoveRightTile = map.GetTileToTheRight (tileAbove);
							if (tempNextMoveRightTile.IsFree (this)) {
							
								sliding = true;
								flag2 = true;
								z = Mathf.Min (this.gameObject.transform.position.z + moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.z);
							}
						}
					
						if (flag1 && flag2) {
						
							if (Mathf.Abs (tempNextMoveRightTile.r - this.gameObject.transform.position.z) > Mathf.Abs (tempNextMoveLeftTile.r - this.gameObject.transform.position.z)) {
							
								z = Mathf.Min (this.gameObject.transform.position.z + moveSpeed * Time.deltaTime, tempNextMoveRightTile.transform.position.z);
							} else {
							
								z = Mathf.Max (this.gameObject.transform.position.z - moveSpeed * Time.deltaTime, tempNextMoveLeftTile.transform.position.z);
							}
						}
					
						if (!flag1 && !flag2) {
							sliding = false;
							moved = false;
						}
					
					} else {
						sliding = false;
						lastGoodMovement = movemement;
						if (Mathf.Abs (this.gameObject.transform.position.z - tempMoveTile.r) < arriveThreshold)
							z = tempMoveTile.r;
						else {
							x = currentMainTile.c;
							if (this.gameObject.transform.position.z < tempMoveTile.r)
								z = Mathf.Min (this.gameObject.transform.position.z + moveSpeed * Time.deltaTime, tempMoveTile.transform.position.z);
							else
								z = Mathf.Max (this.gameObject.transform.position.z - moveSpeed * Time.deltaTime, tempMoveTile.transform.position.z);					
							Tile futureTile = GetFutureTile (x, z);
								
							if (!futureTile.IsFree (this)) {
								AddTileToCollidedWith (tempMoveTile);
								z = currentMainTile.r;
							}
						}
					}
				}
			}
			
			if (tempMoveTile != null)
				this.gameObject.transform.position = new Vector3 (x, this.gameObject.transform.position.y, z);
			
			UpdateActualDirection ();
			break;

		// Jumps do not check tiles each frame; the target was checked when the jump started, and
		// the position blends from jumpFrom to jumpTo.
		case  (Movement.JumpUp):	

			
			sliding = false;

			this.gameObject.transform.position = Vector3.Lerp (jumpFrom, jumpTo, GetJumpPercentage ());
			UpdateActualDirection ();

			break;
		case (Movement.JumpDown):
						
			this.gameObject.transform.position = Vector3.Lerp (jumpFrom, jumpTo, GetJumpPercentage ());
			sliding = false;
			
			UpdateActualDirection ();

			break;
		case (Movement.JumpLeft):	

		
			sliding = false;
			this.gameObject.transform.position = Vector3.Lerp (jumpFrom, jumpTo, GetJumpPercentage ());

			UpdateActualDirection ();

						
			break;
		case (Movement.JumpRight):	

			
			sliding = false;
			this.gameObject.transform.position = Vector3.Lerp (jumpFrom, jumpTo, GetJumpPercentage ());
			UpdateActualDirection ();
			
						
			break;
		case (Movement.JumpOff):


			sliding = false;

			this.gameObject.transform.position = Vector3.Lerp (jumpFrom, jumpTo, GetJumpPercentage ());
			UpdateActualDirection ();
			
			
			break;
		default:
			
			break;
		}

		return moved;
	}

	/// <summary>
	/// Elapsed time divided by duration, so with jumpTime 0.5 and 0.25 seconds elapsed the result
	/// is 0.5, halfway. Once the ratio passes 1 it clamps to 1 and the jump ends by setting the
	/// state to Stopped.
	/// </summary>
	float GetJumpPercentage ()
	{
		float lerp = jumpCurrentTime / jumpTime;
		if (lerp > 1.0f) {
			lerp = 1.0f;
			movementOccuring = false;
			MovementState = Movement.Stopped;
		}


		return lerp;
	}

	public bool IsJumping ()
	{

		// JumpOff is not counted here, so Move calls can override it. Update still advances its
		// timer.
		return ((movementState == Movement.JumpUp || movementState == Movement.JumpDown || movementState == Movement.JumpLeft || movementState == Movement.JumpRight));
	}

	/// <summary>
	/// Starts a jump only when none is running and the tile above is free; it records both ends and
	/// restarts the timer, and Update carries the jump out.
	/// </summary>
	public bool JumpUp (float jumpTime)
	{
		if (!IsJumping ()) {
			Tile tp = GetCurrentMainTile ();
			Tile above = map.GetTileAbove (tp);


			if (above != null && above.IsFree (this)) {

				jumpFrom = this.gameObject.transform.position;
				jumpTo = above.transform.position;
				MovementState = Movement.JumpUp;
				this.jumpTime = jumpTime;
				jumpCurrentTime = 0;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// No tile is checked: the object blends from where it is to the position of its current main
	/// tile, and the call succeeds whenever no directional jump is running.
	/// </summary>
	public bool JumpOff (float jumpTime)
	{
		if (!IsJumping ()) {
			Tile tp = GetCurrentMainTile ();
			Tile below = GetCurrentMainTile ();
						
			jumpFrom = this.gameObject.transform.position;
			jumpTo = below.transform.position;
			MovementState = Movement.JumpOff;
			this.jumpTime = jumpTime;
			jumpCurrentTime = 0;
			return true;
			
		}
		return false;
	}

	public bool JumpDown (float jumpTime)
	{
		if (!IsJumping ()) {
			Tile tp = GetCurrentMainTile ();
			Tile below = map.GetTileBelow (tp);
		
			if (below != null && below.IsFree (this)) {

				jumpFrom = this.gameObject.transform.position;
				jumpTo = below.transform.position;
				MovementState = Movement.JumpDown;
				this.jumpTime = jumpTime;
				jumpCurrentTime = 0;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stops the object and removes it from its tile's entity and item registries, and from the
	/// bomb registry if it has a Bomb component.
	/// </summary>
	public void RemoveAll ()
	{

		MovementState = Movement.Stopped;
	
		if (GetCurrentMainTile () != null) {
			GetCurrentMainTile ().RemoveEntity (this.gameObject);
			GetCurrentMainTile ().RemoveItem (this.gameObject);

			Bomb b = GetComponent<Bomb> ();


			if (b != null) {
				GetCurrentMainTile ().RemoveBomb (b);

			}
		}
		
	}

	public bool JumpLeft (float jumpTime)
	{
		if (!IsJumping ()) {
			Tile tp = GetCurrentMainTile ();
			Tile next = map.GetTileToTheLeft (tp);
		
			if (next != null && next.IsFree (this)) {

				jumpFrom = this.gameObject.transform.position;
				jumpTo = next.transform.position;
				// Faces the jump direction at once; MoveableAnimation sets the same facing from
				// the reported direction later in the frame.
				this.gameObject.transform.rotation = Quaternion.Euler (0, 270, 0);
				MovementState = Movement.JumpLeft;
				this.jumpTime = jumpTime;
				jumpCurrentTime = 0;
				return true;
			}
		}
		return false;
	}

	public bool JumpRight (float jumpTime)
	{
		if (!IsJumping ()) {
			Tile tp = GetCurrentMainTile ();
			Tile next = map.GetTileToTheRight (tp);
		
			if (next != null && next.IsFree (this)) {

				jumpFrom = this.gameObject.transform.position;
				jumpTo = next.transform.position;
				this.gameObject.transform.rotation = Quaternion.Euler (0, 90, 0);
				MovementState = Movement.JumpRight;
				this.jumpTime = jumpTime;
				jumpCurrentTime = 0;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Ignored mid-jump; otherwise the state stays set, and the object keeps moving every frame
	/// until changed.
	/// </summary>
	public void MoveUp ()
	{
		if (!IsJumping ())
			MovementState = Movement.MoveUp;

	}

	public void MoveDown ()
	{
		if (!IsJumping ())
			MovementState = Movement.MoveDown;

	}

	public void MoveLeft ()
	{
		if (!IsJumping ())
			MovementState = Movement.MoveLeft;

	}

	public void MoveRight ()
	{
		if (!IsJumping ())
			MovementState = Movement.MoveRight;

	}
	
	/// <summary>
	/// Sliding is cleared even during a jump, but the state is left alone until the jump finishes.
	/// </summary>
	public void Stop ()
	{
		sliding = false;
		if (!IsJumping ())
			MovementState = Movement.Stopped;
	}
	
	
	/// <summary>
	/// The object must be removed from its old tile before the main tile is recomputed, or the old
	/// tile would keep listing it.
	/// </summary>
	public void UpdateCurrentTiles ()
	{	
		if (map == null) {
			map = MapGeneration.Instance;
		}
		
		oldPosition = this.gameObject.transform.position;
		
		if (GetCurrentMainTile () != null)
		switch (moveableType) {
		case (MoveableType.Bomb):
			GetCurrentMainTile ().RemoveBomb (GetComponent<Bomb> ());
			break;
		case (MoveableType.Entity): 
			GetCurrentMainTile ().RemoveEntity (this.gameObject);
			break;
		case (MoveableType.Item):
			GetCurrentMainTile ().RemoveItem (this.gameObject);
			break;
		}
		
		// Example at (3.4, 5.0): rounding gives the main tile (3, 5); floor gives the same tile
		// and ceiling gives (4, 5), which becomes the secondary. At exactly (3, 5) all three match
		// and the secondary equals the main tile.
		currentMainTile = map.GetTileFromPosition (Mathf.RoundToInt (transform.position.x), Mathf.RoundToInt (transform.position.z));
		
		Tile tempFloorTile = map.GetTileFromPosition (Mathf.FloorToInt (transform.position.x), Mathf.FloorToInt (transform.position.z));
		Tile tempCielTile = map.GetTileFromPosition (Mathf.CeilToInt (transform.position.x), Mathf.CeilToInt (transform.position.z));
		
		if (tempFloorTile != currentMainTile)
			currentSecondaryTile = tempFloorTile;
		else if (tempCielTile != currentMainTile)
			currentSecondaryTile = tempCielTile;
		else
			currentSecondaryTile = currentMainTile;
		
		
		if (GetCurrentMainTile () != null)
		switch (moveableType) {
		case (MoveableType.Bomb):
			GetCurrentMainTile ().AddBomb (GetComponent<Bomb> ());
			break;
		case (MoveableType.Entity): 
			GetCurrentMainTile ().AddEntity (this.gameObject);
			break;
		case (MoveableType.Item):
			GetCurrentMainTile ().AddItem (this.gameObject);
			break;
		}
		
		
	}
	
	/// <summary>
	/// Rounds to the nearest tile, so a probe offset by 0.5 switches tiles exactly at a tile
	/// boundary.
	/// </summary>
	public Tile GetFutureTile (float x, float z)
	{
		return map.GetTileFromPosition (Mathf.RoundToInt (x), Mathf.RoundToInt (z));
	}
	
	
}
