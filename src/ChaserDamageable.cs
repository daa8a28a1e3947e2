/*
 * Hands any incoming damage to the Kicker referenced in chaser, which does the actual handling.
 */
using UnityEngine;

[RequireComponent(typeof(Kicker))]
public class ChaserDamageable : Damageable
{
    public Kicker chaser;

    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void Damage(int damageAmount, Direction direction)
    {
        chaser.Damage(damageAmount, direction);
    }
}
