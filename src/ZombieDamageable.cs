/*
 * Forwards any damage to the Zombie component referenced in zombie.
 */
using UnityEngine;

[RequireComponent(typeof(Zombie))]
public class ZombieDamageable : Damageable
{
    public Zombie zombie;

    public override void Damage(int damageAmount, Direction direction)
    {
        zombie.Damage(damageAmount, direction);
    }
}
