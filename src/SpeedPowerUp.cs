using UnityEngine;

/// <summary>
/// Pooled item; the player walking onto it moves faster for a while, then back at normal speed.
/// </summary>
public class SpeedPowerUp : Poolable
{
    public float speedMultiplier = 1.5f;
    public float duration = 5f;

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
        player.SpeedUp(speedMultiplier, duration);
        MapGeneration.Instance.speedBoostPool.Return(this);
    }
}
