/*
 * Checks game rules directly, below the menus: timer progress against the engine loop, the gift
 * wait schedule, first-run defaults, handling of a damaged save, and language fallback. Each test
 * calls Start() and then drives EngineLoop or the singletons itself.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void ATimerCompletesOnceStopsAndPauses()
    {
        Start();
        // With timeScale at 0, the unscaled timer still advances while the scaled one stays at 0.
        // Thirty frames give about half of a 1-second timer, so each loop step is about 1/60 s.
        Time.timeScale = 0f;
        int notices = 0;
        Timer timer = new Timer(1f);
        Timer scaled = new Timer(1f, true);
        timer.Notified += n => notices++;
        timer.Start();
        scaled.Start();
        EngineLoop.Run(30);
        Assert.InRange(timer.GetCompletion(), 0.48f, 0.52f);
        Assert.Equal(0f, scaled.GetCompletion());
        // Ninety frames in all pass the end: completion stays at 1 and Notified fires only once.
        EngineLoop.Run(60);
        Assert.Equal(1f, timer.GetCompletion());
        Assert.Equal(1, notices);

        // Start restarts a finished timer, and Pause freezes its completion.
        timer.Start();
        EngineLoop.Run(30);
        timer.Pause();
        float paused = timer.GetCompletion();
        EngineLoop.Run(60);
        Assert.Equal(paused, timer.GetCompletion());

        timer.Start();
        EngineLoop.Run(30);
        // Stop clears HasStarted, and the timer gives no further notice.
        timer.Stop();
        Assert.False(timer.HasStarted);
        EngineLoop.Run(60);
        Assert.Equal(1, notices);
    }

    [Fact]
    public void TheGiftWaitGrowsWithEachSpin()
    {
        Start();
        GameAnalytics ga = GameAnalytics.GetInstance();
        // The wait in minutes for each freeSpinCount: count 3 waits 30, count 0 waits nothing, and
        // count 7 still waits 360.
        double[] minutes = { 0, 3, 6, 30, 60, 180, 360, 360 };
        ga.hasSpun = true;
        for (int spins = 0; spins < minutes.Length; spins++)
        {
            ga.freeSpinCount = spins;
            ga.lastFreeSpin = DateTime.Now;
            Assert.InRange(CoinGift.GetTimeRemaining().TotalMinutes, minutes[spins] - 0.1, minutes[spins]);
            Assert.Equal(spins == 0, CoinGift.ShouldGetFreeGift());
        }
        // Just over 6 hours since the last spin exceeds the longest wait, so a gift is due.
        ga.lastFreeSpin = DateTime.Now.AddHours(-6.01);
        Assert.True(CoinGift.ShouldGetFreeGift());
        ga.lastFreeSpin = DateTime.Now;
        // With hasSpun false a gift is due even though the last spin was just now.
        ga.hasSpun = false;
        Assert.True(CoinGift.ShouldGetFreeGift());
    }

    [Fact]
    public void AMissingSaveIsAFirstRun()
    {
        Start();
        GameAnalytics ga = GameAnalytics.GetInstance();
        Assert.True(ga.firstTime);
        Assert.False(ga.shownTutorial);
        Assert.Equal(0, Bank.GetInstance().GetCoinBalance());
        Assert.Equal(LanguageCode.EN, Language.CurrentLanguage);
        // Defaults with no save: Explorer is owned and Spiky is not.
        Assert.True(Seen.Item("character.Explorer").Unlocked);
        Assert.False(Seen.Item("bomb.Spiky").Unlocked);
    }

    [Fact]
    public void ADamagedSaveIsReportedAndStartsAsAFirstRun()
    {
        Start();
        // A file cut in half, then a blank (0-byte) file: each is damaged, neither starts muted.
        foreach (bool blank in new[] { false, true })
        {
            // Each pass mutes first, so sound being on after the reload proves the damaged save
            // was not used.
            Run("click Settings\nclick Audio");
            string file = Path.Combine(dataPath, "savedata.json");
            string text = File.ReadAllText(file);
            File.WriteAllText(file, blank ? "" : text.Substring(0, text.Length / 2));

            string printed = Seen.Errors(() => Start());
            Assert.Contains("damaged", printed);
            Assert.True(GameAnalytics.GetInstance().firstTime);
            Assert.True(GameAnalytics.GetInstance().audioOn);
            Assert.Equal(1f, AudioListener.volume);
            Assert.Equal(MenuFlow.Screen.Start, MenuFlow.Instance.GetCurrentScreen());
        }
    }

    [Fact]
    public void LanguageFallsBackOnAMissingKeyOrFile()
    {
        Start();
        // A missing key returns the key itself.
        Assert.Equal("NO_SUCH_KEY", Language.Get("NO_SUCH_KEY"));

        Run("click Settings\nclick Language\nclick French");
        Assert.Equal(LanguageCode.FR, Language.CurrentLanguage);
        // Value 99 has no language file, so the game reports it and falls back to English, even
        // from French.
        string printed = Seen.Errors(() => Language.SetLanguage((LanguageCode)99));
        Assert.Contains("No language file", printed);
        Assert.Equal(LanguageCode.EN, Language.CurrentLanguage);
        Assert.Equal("Play", Language.Get("PLAY"));
    }
}
