/*
 * Copies game state between memory and one JSON save file. Save gathers the GameAnalytics fields,
 * the Bank balance and one ShopMemento per shop item into a SavedData, then writes it. Load does
 * the reverse: it fills the GameAnalytics instance, sets the Bank balance and sets each item's
 * unlock state, falling back to first-run values when the file is missing or unreadable. The
 * shared state lives in those other singletons; this class only keeps the file name.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves and loads one JSON file of SavedData in Application.persistentDataPath, mapped to
/// GameAnalytics, the Bank balance and the shop's unlock state. A missing file is a first run; a
/// damaged one is reported and treated as a first run.
/// </summary>
public class DataManager
{
    private static DataManager Instance;

    const string FileName = "savedata.json";

    /// <summary>
    /// Created on first call; every caller then shares that one instance.
    /// </summary>
    public static DataManager GetInstance()
    {
        if (Instance == null)
        {
            Instance = new DataManager();
        }
        return Instance;
    }

    string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, FileName);
    }

    public void Save()
    {
        GameAnalytics ga = GameAnalytics.GetInstance();
        SavedData data = new SavedData();

        data.freeSpinCount = ga.freeSpinCount;
        data.selectedCharacterProductID = ga.selectedCharacter;
        // The enum is stored as its number and cast back in Load, so reordering LanguageCode
        // members changes which language an existing file restores.
        data.lastLanguage = (int)ga.lastLanguage;
        data.showTutorial = ga.shownTutorial;
        data.audioOn = ga.audioOn;
        data.fxOn = ga.fxOn;
        data.hasRated = ga.hasRated;
        data.hasSpun = ga.hasSpun;
        // The coin balance comes from Bank, not GameAnalytics; Load writes it back with
        // SetCoinBalance, which raises no BankEvent.
        data.coins = Bank.GetInstance().GetCoinBalance();
        data.highscore = ga.bestScore;
        data.lastFreeSpinDate = ga.lastFreeSpin;

        data.achieved150tiles = ga.achieved150tiles;
        data.achieved300tiles = ga.achieved300tiles;
        data.achieved500tiles = ga.achieved500tiles;
        data.achieved1000tiles = ga.achieved1000tiles;
        data.destroyed30zombies = ga.destroyed30zombies;
        data.destoryed50canons = ga.destoryed50canons;
        data.wallsDestroyed300 = ga.wallsDestroyed300;

        data.zombiesDestroyed = ga.zombiesDestroyed;
        data.turrentDestoryed = ga.turrentDestoryed;
        data.blockerDestoryed = ga.blockerDestoryed;
        data.blackKickerDestoryed = ga.blackKickerDestoryed;
        data.yellowKickerDestoryed = ga.yellowKickerDestoryed;
        data.orangeKickerDestroyed = ga.orangeKickerDestroyed;
        data.redKickerDestroyed = ga.redKickerDestroyed;
        data.wallsDestroyed = ga.wallsDestroyed;

        // Entries are keyed by ProductID; Set replaces an existing key, so if two items share an
        // ID only the later one is kept.
        data.shopMementos = new DictionaryOfStringAndShopMemento();
        foreach (ShopItem item in Shop.AllItems())
        {
            ShopMemento memento = new ShopMemento();
            memento.unlocked = item.Unlocked;
            memento.timePurchased = item.timePurchased;
            data.shopMementos.Set(item.ProductID, memento);
        }

        try
        {
            string path = GetPath();
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written to a temporary file first, so an interrupted save leaves the old file whole.
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonUtility.ToJson(data, true));
            // The overwrite flag lets the move replace the previous save in one step.
            File.Move(temp, path, true);
        }
        catch (Exception e)
        {
            // A failed save is only logged; the in-memory state is untouched and the game carries
            // on.
            Debug.LogError("DataManager: could not save " + GetPath() + ": " + e.Message);
        }
    }

    /// <summary>
    /// Runs inside GameAnalytics.GetInstance, after its instance is set, and fills that instance.
    /// </summary>
    public void Load()
    {
        GameAnalytics ga = GameAnalytics.GetInstance();
        SavedData data = null;
        string path = GetPath();
        // A missing file leaves data null without logging, which is the first-run case.
        if (File.Exists(path))
        {
            try
            {
                data = JsonUtility.FromJson<SavedData>(File.ReadAllText(path));
                // A null result without an exception is handled the same as a damaged file.
                if (data == null)
                {
                    Debug.LogError("DataManager: " + path + " holds no saved data; starting as a first run");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("DataManager: " + path + " is damaged (" + e.Message + "); starting as a first run");
                data = null;
            }
        }

        if (data == null)
        {
            // First run: GameAnalytics keeps its defaults, no coins, only free items unlocked.
            ga.firstTime = true;
            Bank.GetInstance().SetCoinBalance(0);
            foreach (ShopItem item in Shop.AllItems())
            {
                // Items are reset explicitly, so a paid item unlocked earlier in this session is
                // locked again.
                item.Unlocked = item.free;
                item.timePurchased = default(DateTime);
            }
            return;
        }

        ga.firstTime = false;
        ga.freeSpinCount = data.freeSpinCount;
        ga.selectedCharacter = data.selectedCharacterProductID;
        ga.lastLanguage = (LanguageCode)data.lastLanguage;
        ga.shownTutorial = data.showTutorial;
        ga.audioOn = data.audioOn;
        ga.fxOn = data.fxOn;
        ga.hasRated = data.hasRated;
        ga.hasSpun = data.hasSpun;
        ga.bestScore = data.highscore;
        ga.lastFreeSpin = data.lastFreeSpinDate;

        ga.achieved150tiles = data.achieved150tiles;
        ga.achieved300tiles = data.achieved300tiles;
        ga.achieved500tiles = data.achieved500tiles;
        ga.achieved1000tiles = data.achieved1000tiles;
        ga.destroyed30zombies = data.destroyed30zombies;
        ga.destoryed50canons = data.destoryed50canons;
        ga.wallsDestroyed300 = data.wallsDestroyed300;

        ga.zombiesDestroyed = data.zombiesDestroyed;
        ga.turrentDestoryed = data.turrentDestoryed;
        ga.blockerDestoryed = data.blockerDestoryed;
        ga.blackKickerDestoryed = data.blackKickerDestoryed;
        ga.yellowKickerDestoryed = data.yellowKickerDestoryed;
        ga.orangeKickerDestroyed = data.orangeKickerDestroyed;
        ga.redKickerDestroyed = data.redKickerDestroyed;
        ga.wallsDestroyed = data.wallsDestroyed;

        Bank.GetInstance().SetCoinBalance(data.coins);

        foreach (ShopItem item in Shop.AllItems())
        {
            // shopMementos may be null when the file lacks that field; every item then gets no
            // memento.
            ShopMemento memento = data.shopMementos != null ? data.shopMementos.Get(item.ProductID) : null;
            // Free items stay unlocked even if the file says otherwise. For example, a paid item
            // with a memento marked unlocked becomes unlocked, while a paid item with no memento
            // stays locked and gets the default purchase time.
            item.Unlocked = item.free || (memento != null && memento.unlocked);
            item.timePurchased = memento != null ? memento.timePurchased : default(DateTime);
        }
    }
}
