/*
 * Each frame, compares the player's current tile row with the map's last generated row.
 */
using UnityEngine;

public class MapController : MonoBehaviour {

	void Start () {
	}

	public MapGeneration map;

	[System.NonSerialized]
	public Moveable playerMove;

	public int minRowsInFrontOfPlayer = 10;
	public int maxRowsBehindPlayer = 20;

	// Row index in the generated map array
	int mapFrontRow;
	int mapRearRow;




	void Update () {
		// Does nothing until other code assigns playerMove and the player stands on a tile.
		if (playerMove != null && playerMove.GetCurrentMainTile() != null) {
			int playerRow = playerMove.GetCurrentMainTile().r;

			mapFrontRow = map.LastRowIndex;
			// Player row 3, minimum 10, last row 12 gives 1, meaning one row short of the required
			// lookahead.
			int frontRowCountDelta = playerRow + minRowsInFrontOfPlayer - mapFrontRow;
			if (frontRowCountDelta > 0) {
			}
		}
	}
}
