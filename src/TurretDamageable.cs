/*
 * Sends any damage through to the Turret component referenced in turret for handling.
 */
using UnityEngine;

[RequireComponent(typeof(Turret))]
public class TurretDamageable : Damageable
{
    public Turret turret;

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void Damage(int damageAmount, Direction direction)
    {
        turret.Damage(damageAmount, direction);
    }
}
