using System;
using System.Collections.Generic;

/// <summary>
/// Product ID to ShopMemento, kept as two parallel lists so JsonUtility can serialize it.
/// </summary>
[Serializable]
public class DictionaryOfStringAndShopMemento
{
    public List<string> keys = new List<string>();
    public List<ShopMemento> values = new List<ShopMemento>();

    /// <summary>
    /// Returns null when the key is missing.
    /// </summary>
    public ShopMemento Get(string key)
    {
        if (keys == null || values == null)
            return null;
        int index = keys.IndexOf(key);
        if (index < 0 || index >= values.Count)
            return null;
        return values[index];
    }

    public void Set(string key, ShopMemento value)
    {
        int index = keys.IndexOf(key);
        if (index < 0)
        {
            keys.Add(key);
            values.Add(value);
        }
        else
        {
            values[index] = value;
        }
    }
}
