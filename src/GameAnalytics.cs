/*
 * Process-wide holder of player settings, spin and score data, kill counters and achievement
 * flags, created lazily by GetInstance. The first GetInstance call also runs DataManager's Load.
 * Many field names match those in SavedData, which stores the language as an int where this class
 * uses LanguageCode.
 */
using System;
using UnityEngine;

public class GameAnalytics {
    private static GameAnalytics Instance;

    public bool fxOn = true;
    public bool audioOn = true;

    public LanguageCode lastLanguage = LanguageCode.EN;

    public int currentAchievement = 0;

    public bool firstTime;
    public bool hasRated;

    public int bestScore = 0;
    public int hoursPlayed;
    public int secondsPlayed;

    public string selectedCharacter;

    public bool fasterEarner;

    public bool shownTutorial;

    public bool hasSpun;
    public DateTime lastFreeSpin;
    public int freeSpinCount;
    public int totalSpend;
    
    //achievements
    public const int DESTROY_ZOMBIES_50 = 50;
    /// <summary>
    /// Every one of these thresholds is set to 50, including the zombie one above.
    /// </summary>
    public const int DESTROY_BLOCKER_50 = 50;
    public const int DESTROY_RED_50 = 50;
    public const int DESTROY_BLACK_50 = 50;
    public const int DESTROY_ORANGE_50 = 50;
    public const int DESTROY_YELLOW_50 = 50;

    public bool achieved150tiles;
    public bool achieved300tiles;
    public bool achieved500tiles;
    public bool achieved1000tiles;
    public bool destroyed30zombies;
    public bool destoryed50canons;
    public bool wallsDestroyed300;

    /// <summary>
    /// A second flag for each achieved flag above, kept separately, so the two can differ.
    /// </summary>
    public bool collectedAchieved150tiles;
    public bool collectedAchieved300tiles;
    public bool collectedAchieved500tiles;
    public bool collectedAchieved1000tiles;
    public bool collectedDestroyed30zombies;
    public bool collectedDestoryed50canons;
    public bool collectedWallsDestroyed300;

    public int zombiesDestroyed;
    public int turrentDestoryed;
    public int blockerDestoryed;
    public int blackKickerDestoryed;
    public int yellowKickerDestoryed;
    public int orangeKickerDestroyed;
    public int redKickerDestroyed;
    public int wallsDestroyed;


    /// <summary>
    /// Instance is assigned before Load runs, so if Load calls GetInstance again it gets this same
    /// object instead of building another one.
    /// </summary>
    public static GameAnalytics GetInstance() {
        if (Instance == null) {
            Instance = new GameAnalytics();
            DataManager.GetInstance().Load();
        }
        return Instance;
    }
}
