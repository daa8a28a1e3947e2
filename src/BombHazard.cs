/*
 * Holds a bomb's direction and its remaining time for BombPathChecker and Flee.
 */
using UnityEngine;
public struct BombHazard {
	public Direction direction;
	public float timeRemaining;

	public BombHazard(Direction direction, float timeRemaining){
		this.direction = direction;
		this.timeRemaining = timeRemaining;
	}
}
