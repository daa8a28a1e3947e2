using UnityEngine;

/// <summary>
/// Pooled item; the player walking onto it drops bombs with a longer blast for a while.
/// </summary>
public class SuperSizePowerUp : Poolable
{
    public int explosionDistance = 8;
    public float duration = 10f;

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
        player.SuperSize(explosionDistance, duration);
        MapGeneration.Instance.superSizePool.Return(this);
    }
}
