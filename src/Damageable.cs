/*
 * The base for components that can be hit; the default Damage does nothing with the hit.
 */
using UnityEngine;

public abstract class Damageable : MonoBehaviour
{
    public virtual void Damage(int damageAmount, Direction direction) { }
}
