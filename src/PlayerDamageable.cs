/*
 * Passes any damage on to the Player component set in player, which handles it.
 */
using UnityEngine;

[RequireComponent(typeof(Player))]
public class PlayerDamageable : Damageable {
    public Player player;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void Damage(int damageAmount, Direction direction)
    {
        player.Damage(damageAmount, direction);
    }
}
