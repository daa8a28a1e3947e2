using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A selector over one category of the catalogue ("characters" or "bombs"). While enabled,
/// left/right input moves the selection. The catalogue itself is static and loaded once from
/// Resources/Shop.json, so DataManager can restore unlock state before any Shop exists.
/// </summary>
public class Shop : MonoBehaviour
{
    [Serializable]
    class CatalogueData
    {
        public List<ShopItem> characters = new List<ShopItem>();
        public List<ShopItem> bombs = new List<ShopItem>();
    }

    static CatalogueData catalogue;

    public string category;

    List<ShopItem> items;
    int selectedIndex;

    static CatalogueData GetCatalogue()
    {
        if (catalogue == null)
        {
            catalogue = new CatalogueData();
            TextAsset text = Resources.Load<TextAsset>("Shop");
            if (text == null)
            {
                Debug.LogError("Shop: Resources/Shop.json is missing");
            }
            else
            {
                catalogue = JsonUtility.FromJson<CatalogueData>(text.text);
            }
            foreach (ShopItem item in AllItems(catalogue))
            {
                item.Unlocked = item.free;
            }
        }
        return catalogue;
    }

    static IEnumerable<ShopItem> AllItems(CatalogueData data)
    {
        if (data.characters != null)
            foreach (ShopItem item in data.characters)
                yield return item;
        if (data.bombs != null)
            foreach (ShopItem item in data.bombs)
                yield return item;
    }

    /// <summary>
    /// Every item of both categories.
    /// </summary>
    public static IEnumerable<ShopItem> AllItems()
    {
        return AllItems(GetCatalogue());
    }

    /// <summary>
    /// The items of one category; empty for an unknown category.
    /// </summary>
    public static List<ShopItem> Catalogue(string category)
    {
        CatalogueData data = GetCatalogue();
        List<ShopItem> list = null;
        if (category == "characters")
            list = data.characters;
        else if (category == "bombs")
            list = data.bombs;
        return list ?? new List<ShopItem>();
    }

    /// <summary>
    /// Loads this shop's items and selects the saved character, or the first item.
    /// </summary>
    public void Init()
    {
        items = Catalogue(category);
        selectedIndex = 0;
        string saved = GameAnalytics.GetInstance().selectedCharacter;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].ProductID == saved)
            {
                selectedIndex = i;
            }
        }
    }

    /// <summary>
    /// Null when the category has no items.
    /// </summary>
    public ShopItem GetSelected()
    {
        if (items == null)
            Init();
        if (items.Count == 0)
            return null;
        return items[selectedIndex];
    }

    public void Next()
    {
        if (items == null)
            Init();
        if (items.Count > 0)
            selectedIndex = (selectedIndex + 1) % items.Count;
    }

    public void Previous()
    {
        if (items == null)
            Init();
        if (items.Count > 0)
            selectedIndex = (selectedIndex + items.Count - 1) % items.Count;
    }

    /// <summary>
    /// Locked items are bought through the store; the item unlocks only when the store is paid.
    /// </summary>
    public void BuyItem(ShopItem item)
    {
        if (item == null || item.Unlocked)
            return;
        IAP.Instance.Purchase(item);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            Previous();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            Next();
        }
    }
}
