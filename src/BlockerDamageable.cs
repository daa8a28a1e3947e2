/*
 * Forwards any damage that comes through the Damageable interface to the Blocker set in blocker,
 * which applies it.
 */
using UnityEngine;

[RequireComponent(typeof(Blocker))]
public class BlockerDamageable : Damageable
{
    public Blocker blocker;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void Damage(int damageAmount, Direction direction)
    {
        blocker.Damage(damageAmount, direction);
    }
}
