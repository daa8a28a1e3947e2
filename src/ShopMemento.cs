using System;

/// <summary>
/// The saved state of one shop item.
/// </summary>
[Serializable]
public class ShopMemento
{
    public bool unlocked;
    public DateTime timePurchased;
}
