using UnityEngine;

/// <summary>
/// Pooled coin item; the player walking onto it banks its value (a red coin prefab may be worth
/// more).
/// </summary>
public class Coin : Poolable
{
    public int value = 1;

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
        Bank.GetInstance().DepositCoins(value);
        MapGeneration.Instance.coinPool.Return(this);
    }
}
