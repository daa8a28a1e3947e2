/*
 * Any damage sets the bomb off through Explode; the amount and direction are ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Bomb))]
public class BombDamageable : Damageable {

    public override void Damage(int damageAmount, Direction direction)
    {
        GetComponent<Bomb>().Explode();
    }
}
