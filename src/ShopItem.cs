using System;
using UnityEngine;

/// <summary>
/// One character or bomb of the shop catalogue (Resources/Shop.json). Free items start unlocked;
/// the others unlock through an IAP purchase.
/// </summary>
[Serializable]
public class ShopItem
{
    public string ProductID;
    public string displayName;
    /// <summary>
    /// Shown until the store price is known.
    /// </summary>
    public int Cost;
    public Color backgroundColor;
    /// <summary>
    /// The Environments worldName the character plays in.
    /// </summary>
    public string environment;
    public bool free;

    [NonSerialized]
    public bool Unlocked;
    [NonSerialized]
    public DateTime timePurchased;
}
