/*
 * Looks for bombs along the four straight lines out from a tile, handing the map's neighbour
 * lookups to DetectPlayer.IsBombVisible, and records one BombHazard for each direction where a
 * bomb is seen. IsTileSafe clears the list before filling it, so BombDirections reflects only the
 * latest call.
 */
using UnityEngine;
using System.Collections.Generic;
public class BombPathChecker {
	private MapGeneration map;

	private DetectPlayer.GetNextTile BelowTile;
	private DetectPlayer.GetNextTile AboveTile;
	private DetectPlayer.GetNextTile LeftTile;
	private DetectPlayer.GetNextTile RightTile;

	/// <summary>
	/// This one list is reused across calls and handed out by reference, so anything read through
	/// BombDirections changes on the next IsTileSafe.
	/// </summary>
	private List<BombHazard> bombDirections = new List<BombHazard>();

	public BombPathChecker(){
		map = MapGeneration.Instance;
		BelowTile = new DetectPlayer.GetNextTile (map.GetTileBelow);
		AboveTile = new DetectPlayer.GetNextTile (map.GetTileAbove);
		LeftTile = new DetectPlayer.GetNextTile (map.GetTileToTheLeft);
		RightTile = new DetectPlayer.GetNextTile (map.GetTileToTheRight);
	}

	public List<BombHazard> BombDirections{
		get{return bombDirections;}
	}
	
	public bool IsTileSafe(Tile tile, int distanceToCheck){
		bombDirections.Clear ();
		return !WithinBombRange (tile, distanceToCheck);
	}

	private bool WithinBombRange(Tile tile, int distanceToCheck){
		// Each IsBombVisible call overwrites timeleft, so every stored hazard carries the time
		// from its own direction's check.
		float timeleft = -1;
		if (DetectPlayer.IsBombVisible (BelowTile, tile, out timeleft, distanceToCheck)) {
			bombDirections.Add(new BombHazard(Direction.Down, timeleft));
		}
		if(DetectPlayer.IsBombVisible(AboveTile, tile, out timeleft, distanceToCheck)){
			bombDirections.Add(new BombHazard(Direction.Up, timeleft));
		}
		if(DetectPlayer.IsBombVisible(LeftTile, tile, out timeleft, distanceToCheck)){
			bombDirections.Add(new BombHazard(Direction.Left, timeleft));
		}
		if(DetectPlayer.IsBombVisible(RightTile, tile, out timeleft, distanceToCheck)){
			bombDirections.Add(new BombHazard(Direction.Right, timeleft));
		}
		// Holds up to four entries, one per direction; for example, bombs seen above and to the
		// left give two.
		if (bombDirections.Count > 0){
			return true;
		}
		return false;
	}
}
