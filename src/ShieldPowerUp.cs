using UnityEngine;

/// <summary>
/// Pooled item; the player walking onto it gets a shield that absorbs the next hit.
/// </summary>
public class ShieldPowerUp : Poolable
{
    protected override void Clean()
    {
        EntityFall entityFall = GetComponent<EntityFall>();
        if (entityFall != null)
        {
            entityFall.Reset();
        }
    }

    public void PickUp(Player player)
    {
        player.AddShield();
        MapGeneration.Instance.shieldPool.Return(this);
    }
}
