/*
 * Each Update checks the mover's main and secondary tiles with BombPathChecker. When a tile is in
 * bomb range, it picks the bomb with the least time left and looks for an escape: sideways first,
 * then straight away from the bomb. Status and flee direction are kept in fields that IsTileSafe
 * rewrites on each check, so Update compares the returned values and sets the final result after
 * both checks.
 */
using UnityEngine;
using System.Collections.Generic;
public class Flee {
	public enum FleeStatus{
		IN_DANGER,
		SAFE,
		TRAPPED
	}
	FleeStatus status = FleeStatus.SAFE;

	DetectPlayer.GetNextTile BelowTile;
	DetectPlayer.GetNextTile AboveTile;
	DetectPlayer.GetNextTile LeftTile;
	DetectPlayer.GetNextTile RightTile;

	/// <summary>
	/// IsGoodFleePath also calls this checker, and each of those calls clears and refills its
	/// shared hazard list.
	/// </summary>
	BombPathChecker bombPathChecker;
	List<BombHazard> bombHazards = new List<BombHazard>();
	HeatMap heatmap;
	Moveable moveable;
	int fleeDistance;
	/// <summary>
	/// Kept between Updates; it is left unchanged when the main tile is null.
	/// </summary>
	Direction fleeDirection;

	public Flee(HeatMap heatmap, Moveable moveable, int fleeDistance){
		this.heatmap = heatmap;
		this.moveable = moveable;
		this.fleeDistance = fleeDistance;
		bombPathChecker = new BombPathChecker ();

		BelowTile = new DetectPlayer.GetNextTile (MapGeneration.Instance.GetTileBelow);
		AboveTile = new DetectPlayer.GetNextTile (MapGeneration.Instance.GetTileAbove);
		LeftTile = new DetectPlayer.GetNextTile (MapGeneration.Instance.GetTileToTheLeft);
		RightTile = new DetectPlayer.GetNextTile (MapGeneration.Instance.GetTileToTheRight);
	}

	public FleeStatus Status{
		get{return status;}
	}


	/// <summary>
	/// The main tile's result outranks the secondary tile's, and TRAPPED is only taken from the
	/// main tile. The secondary check runs last, so when it finds danger its flee direction
	/// replaces the main tile's; a trapped secondary tile keeps the main tile's direction. A null
	/// main tile leaves status and direction unchanged.
	/// </summary>
	public void Update(){
		Tile currentTile = moveable.GetCurrentMainTile ();
		Tile currentSecondaryTile = moveable.GetCurrentSecondaryTile ();
		if (currentTile != null) {
			BombHazard bombHazard;
			FleeStatus currentTileStatus = IsTileSafe(currentTile, out bombHazard);
			// Saved here because the secondary check below overwrites fleeDirection whenever it
			// finds a bomb.
			Direction currentTileFleeDirection = fleeDirection;

			BombHazard secondaryBombHazard;
			FleeStatus currentSecondaryTileStatus = IsTileSafe(currentSecondaryTile, out secondaryBombHazard);

			if (currentTileStatus == FleeStatus.TRAPPED) {
				status = FleeStatus.TRAPPED;
			} else if (currentTileStatus == FleeStatus.IN_DANGER) {
				status = currentTileStatus;
				if (currentSecondaryTileStatus == FleeStatus.TRAPPED) {
					fleeDirection = currentTileFleeDirection;
				}
			} else if (currentSecondaryTileStatus == FleeStatus.IN_DANGER) {
				status = currentSecondaryTileStatus;
			} else {
				status = FleeStatus.SAFE;
				// Both tiles are clear, so the previous suggestion is dropped.
				fleeDirection = Direction.None;
			}
		}
	}

	/// <summary>
	/// Returns the tile's status and also writes the status and fleeDirection fields; when the tile
	/// is safe, fleeDirection is left as it was. The out hazard defaults to None with time -1.
	/// </summary>
	private FleeStatus IsTileSafe(Tile tile, out BombHazard bombHazard){
		bombHazard = new BombHazard ();
		bombHazard.direction = Direction.None;
		bombHazard.timeRemaining = -1;
		if (!bombPathChecker.IsTileSafe (tile, fleeDistance)) {
				// Must run before GetBestFleePath, whose safety checks clear and refill the hazard
				// list this reads.
				bombHazard = GetPriorityDanger();
				fleeDirection = GetBestFleePath (bombHazard.direction);
				if (fleeDirection == Direction.None) {
					status = FleeStatus.TRAPPED;
				}
				else{
					status = FleeStatus.IN_DANGER;
				}
		}else{
			status = FleeStatus.SAFE;
		}
		return status;
	}

	public Direction GetSuggestFleeDirection(){
		return fleeDirection;
	}

	/// <summary>
	/// Picks the hazard with the smallest time remaining, and a tie keeps the earlier one in Down,
	/// Up, Left, Right order. For example, Up at 1.5 and Left at 0.8 gives Left. An empty list
	/// gives None with -1.
	/// </summary>
	private BombHazard GetPriorityDanger(){
		float closestBombDistance = float.MaxValue;
		BombHazard priorityBomb = new BombHazard (Direction.None, -1);
		foreach (BombHazard hazard in bombPathChecker.BombDirections) {
			if(hazard.timeRemaining < closestBombDistance){
				priorityBomb = hazard;
				closestBombDistance = hazard.timeRemaining;
			}
		}
		return priorityBomb;
	}
	
	/// <summary>
	/// Flees away from the bomb's side; None, or any other value, gives None, which IsTileSafe
	/// turns into TRAPPED.
	/// </summary>
	private Direction GetBestFleePath(Direction bombDirection){
		switch (bombDirection) {
			case Direction.Up:
				return GetBestFleeDownPath ();
			case Direction.Down:
				return GetBestFleeUpPath ();
			case Direction.Left:
				return GetBestFleeRightPath ();
			case Direction.Right:
				return GetBestFleeLeftPath ();
			default:
				return Direction.None;
		}
	}
	
	/// <summary>
	/// Tries Left, then Right, then continuing Up away from a bomb below; None when all three fail.
	/// </summary>
	private Direction GetBestFleeUpPath (){
		float timeleft = -1;
		Direction direction = Direction.None;
		float leastDanger = float.MaxValue;

		if (IsGoodFleePath (LeftTile, out timeleft)) {
			direction = Direction.Left;
		} else {
			leastDanger = timeleft;
			direction = Direction.Left;
			if (IsGoodFleePath (RightTile, out timeleft)) {
				direction = Direction.Right;
			} else {
				if(IsGoodFleePath (AboveTile, out timeleft)){
					direction = Direction.Up;
				}
				else{
					direction = Direction.None;
				}
			}
		}
		return direction;
	}
	
	/// <summary>
	/// Tries Left, then Right, then continuing Down away from a bomb above.
	/// </summary>
	private Direction GetBestFleeDownPath(){
		float timeleft = -1;
		Direction direction = Direction.None;
		float leastDanger = float.MaxValue;
		
		if (IsGoodFleePath (LeftTile, out timeleft)) {
			direction = Direction.Left;
		} else {
			leastDanger = timeleft;
			direction = Direction.Left;
			if (IsGoodFleePath (RightTile, out timeleft)) {
				direction = Direction.Right;
			} else {
				if(IsGoodFleePath (BelowTile, out timeleft)){
					direction = Direction.Down;
				}
				else{
					direction = Direction.None;
				}
			}
		}
		return direction;
	}
	
	/// <summary>
	/// Tries Up, then Down, then continuing Left away from a bomb on the right.
	/// </summary>
	private Direction GetBestFleeLeftPath(){
		float timeleft = -1;
		Direction direction = Direction.None;
		float leastDanger = float.MaxValue;
		
		if (IsGoodFleePath (AboveTile, out timeleft)) {
				direction = Direction.Up;
		} else {
			leastDanger = timeleft;
			if (IsGoodFleePath (BelowTile, out timeleft)) {
				direction = Direction.Down;
			} else {
				if(IsGoodFleePath (LeftTile, out timeleft)){
					direction = Direction.Left;
				}
				else{
					direction = Direction.None;
				}
			}
		}
		return direction;
	}
	
	/// <summary>
	/// Tries Up, then Down, then continuing Right away from a bomb on the left.
	/// </summary>
	private Direction GetBestFleeRightPath(){
		float timeleft = -1;
		Direction direction = Direction.None;
		float leastDanger = float.MaxValue;
		
		if (IsGoodFleePath (AboveTile, out timeleft)) {
				direction = Direction.Up;
		} else {
			leastDanger = timeleft;
			if (IsGoodFleePath (BelowTile, out timeleft)) {
				direction = Direction.Down;
			} else {
				if(IsGoodFleePath (RightTile, out timeleft)){
					direction = Direction.Right;
				}
				else{
					direction = Direction.None;
				}
			}
		}
		return direction;
	}

	/// <summary>
	/// Since &amp;&amp; binds tighter than ||, a path is good if the secondary tile's neighbour is
	/// free while the secondary tile is in bomb range, or if the main tile's neighbour is free and
	/// out of range.
	/// </summary>
	private bool IsGoodFleePath(DetectPlayer.GetNextTile nextTile, out float bombTimeRemaining){
		bombTimeRemaining = -1;
		// If either lookup returns null, this direction is ruled out.
		if (nextTile(moveable.GetCurrentSecondaryTile()) == null || nextTile(moveable.GetCurrentMainTile()) == null)
			return false;
		if(nextTile (moveable.GetCurrentSecondaryTile ()).IsFree (moveable)
		   && !bombPathChecker.IsTileSafe (moveable.GetCurrentSecondaryTile (), fleeDistance)
		   || nextTile (moveable.GetCurrentMainTile ()).IsFree (moveable)
		   && bombPathChecker.IsTileSafe (nextTile(moveable.GetCurrentMainTile()), fleeDistance)) {
			return true;
		}
		return false;
	}

}
