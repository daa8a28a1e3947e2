/*
 * Serializable record of player data: settings, coins, high score, free-spin state, shop entries,
 * achievement flags and kill counters. Most fields share names with GameAnalytics fields.
 */
using System;
using UnityEngine;

[Serializable]
public class SavedData {
    public int freeSpinCount;
    public DictionaryOfStringAndShopMemento shopMementos;
    public string selectedCharacterProductID;
    /// <summary>
    /// Held as an int here; GameAnalytics holds the same setting as a LanguageCode.
    /// </summary>
    public int lastLanguage;
    public bool showTutorial;
    public bool audioOn, fxOn, hasRated, hasSpun;
    /// <summary>
    /// GameAnalytics has bestScore instead of highscore, and it has no coins field.
    /// </summary>
    public int coins, highscore;
    public DateTime lastFreeSpinDate;
   
    public bool achieved150tiles;
    public bool achieved300tiles;
    public bool achieved500tiles;
    public bool achieved1000tiles;
    public bool destroyed30zombies;
    public bool destoryed50canons;
    public bool wallsDestroyed300;

    public int zombiesDestroyed; //zombies
    public int turrentDestoryed; //turrent
    public int blockerDestoryed; //blocker
    public int blackKickerDestoryed;// black
    public int yellowKickerDestoryed;// yellow
    public int orangeKickerDestroyed;// orange
    public int redKickerDestroyed;// red
    public int wallsDestroyed;
}
