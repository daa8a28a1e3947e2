/*
 * Drives the game through scripted menu input and checks what the player sees and what is written
 * to disk. Seen reads the shown texts and button names, looks up shop items, parses savedata.json
 * under dataPath and captures stderr around an action. Each MenuTests test calls Start() and then
 * Run with newline-separated commands such as click, key, swipe and wait. Calling Start() again
 * mid-test restarts the game, and the tests expect saved choices to survive the restart.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Helpers for the menu and rule tests: what the player reads, the saved file, reported errors.</summary>
static class Seen
{
    /// <summary>The visible texts without the frame-rate label.</summary>
    public static string[] Texts(Host host)
    {
        // Entries are whole "Name: text" strings such as "PlayLabel: Jouer", so a test matches
        // name and text together. Dropping the "label:" entries keeps the counts equal between
        // runs, which the French test's length check relies on.
        return host.VisibleTexts().Where(t => !t.StartsWith("label:")).ToArray();
    }

    /// <summary>
    /// Buttons are matched by game object name, for example "CharacterPlay", so a hidden button
    /// simply disappears from this list.
    /// </summary>
    public static string[] Buttons(Host host)
    {
        return host.ShownButtons().Select(b => b.gameObject.name).ToArray();
    }

    /// <summary>A shop item found as the game finds it.</summary>
    public static ShopItem Item(string productId)
    {
        // Single throws when no item or more than one item has the ID, so a missing or duplicated
        // product fails the test instead of returning null.
        return Shop.AllItems().Single(i => i.ProductID == productId);
    }

    public static SavedData Saved(string dataPath)
    {
        // Reads the file on disk rather than the game's memory, so it shows what a restart would
        // load; it throws if no save has been written yet.
        return JsonUtility.FromJson<SavedData>(File.ReadAllText(Path.Combine(dataPath, "savedata.json")));
    }

    /// <summary>Runs the action and returns what it printed to stderr (Debug.Log*, alerts).</summary>
    public static string Errors(Action action)
    {
        // The previous writer is restored in finally, so an action that throws still leaves later
        // output going to the real stderr.
        TextWriter old = Console.Error;
        StringWriter capture = new StringWriter();
        Console.SetError(capture);
        try { action(); }
        finally { Console.SetError(old); }
        return capture.ToString();
    }
}

public class MenuTests : GameTest
{
    /// <summary>
    /// The character reached from the Play screen by clicking Next twice.
    /// </summary>
    const string Piggybank = "com.nortalio.blastblitz.Piggybank";

    /// <summary>
    /// Both properties query the singletons on every read, so a value taken after Run reflects the
    /// state at that moment.
    /// </summary>
    MenuFlow.Screen Screen { get { return MenuFlow.Instance.GetCurrentScreen(); } }
    int Coins { get { return Bank.GetInstance().GetCoinBalance(); } }

    /// <summary>A run that ends on the player's own bomb, then the continue countdown runs out.</summary>
    void PlayToGameOver(string start = "click Play\nclick CharacterPlay")
    {
        // The Continue screen is asserted before waiting further, so a failure shows whether the
        // death or the countdown went wrong.
        Run(start + "\nkey Space 28\nwait 150");
        Assert.Equal(MenuFlow.Screen.Continue, Screen);
        Run("wait 650");
        Assert.Equal(MenuFlow.Screen.GameOver, Screen);
    }

    [Fact]
    public void TheFreeGiftPaysAndThenWaits()
    {
        Start();
        // A fresh game gives the gift at once: the coins won must match the shown text, and the
        // spin count is saved as 1.
        Run("click Gift\nclick OpenGift\nwait 150");
        int won = Coins;
        Assert.True(won > 0);
        Assert.Contains("CoinsWon: " + won, Seen.Texts(host));
        Assert.Equal(1, Seen.Saved(dataPath).freeSpinCount);

        // With one spin counted a wait applies (3 minutes in RuleTests), so clicking Gift again
        // leaves the Start screen showing.
        Run("click GiftContinue\nclick Gift");
        Assert.Equal(MenuFlow.Screen.Start, Screen);
    }

    [Fact]
    public void ARefusedPurchaseLeavesTheCharacterLocked()
    {
        Start();
        Run("click Play\nclick Next\nclick Next");
        Assert.Contains("CharacterName: Piggybank", Seen.Texts(host));
        Assert.DoesNotContain("CharacterPlay", Seen.Buttons(host));

        string printed = Seen.Errors(() => Run("click CharacterBuy"));
        Assert.Contains("Purchase Failed", printed);
        Assert.DoesNotContain("CharacterPlay", Seen.Buttons(host));
        Assert.False(Seen.Item(Piggybank).Unlocked);

        // The restart checks that the refused purchase did not unlock the character in the saved
        // state either.
        Start();
        Assert.False(Seen.Item(Piggybank).Unlocked);
    }

    [Fact]
    public void APaidPurchaseUnlocksTheCharacterForGood()
    {
        Start();
        Run("click Play\nclick Next\nclick Next");
        // Makes the store pay the next purchase; without this call the purchase fails, as in the
        // test above.
        Services.AppStore.PayNextPurchaseForTest();
        Run("click CharacterBuy");
        Assert.True(Seen.Item(Piggybank).Unlocked);
        Assert.Contains("CharacterPlay", Seen.Buttons(host));

        // After the restart the character stays unlocked and its Play button works, so the unlock
        // was persisted.
        Start();
        Assert.True(Seen.Item(Piggybank).Unlocked);
        Run("click Play\nclick Next\nclick Next");
        Assert.Contains("CharacterName: Piggybank", Seen.Texts(host));
        Run("click CharacterPlay");
        Assert.Equal(MenuFlow.Screen.InGame, Screen);
    }

    [Fact]
    public void TheBombsScreenMovesTheSelectionAndPlayReturnsToStart()
    {
        Start();
        Run("click Bombs");
        Assert.Contains("BombName: bomb.Classic", Seen.Texts(host));
        Assert.Contains("BombPlay", Seen.Buttons(host));

        // Spiky is priced and not owned, so BombPlay is hidden; BombPrevious goes back to Classic,
        // where Play is offered and leads to Start rather than into a run.
        Run("click BombNext");
        Assert.Contains("BombName: bomb.Spiky", Seen.Texts(host));
        Assert.Contains("BombPriceText: $0.99", Seen.Texts(host));
        Assert.DoesNotContain("BombPlay", Seen.Buttons(host));

        Run("click BombPrevious\nclick BombPlay");
        Assert.Equal(MenuFlow.Screen.Start, Screen);
    }

    [Fact]
    public void TheAudioToggleMutesAndIsSaved()
    {
        Start();
        Run("click Settings\nclick Audio");
        // Each toggle sets the volume to 0 or 1 and writes audioOn at once, before any restart.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Contains("AudioOff: off", Seen.Texts(host));
        Assert.False(Seen.Saved(dataPath).audioOn);

        Run("click Audio");
        Assert.Equal(1f, AudioListener.volume);
        Assert.Contains("AudioOn: on", Seen.Texts(host));
        Assert.True(Seen.Saved(dataPath).audioOn);
    }

    [Fact]
    public void FrenchChangesEveryLabelAndIsSaved()
    {
        Start();
        string[] english = Seen.Texts(host);
        Run("click Settings\nclick Language\nclick French\nclick Back");
        string[] french = Seen.Texts(host);

        Assert.Contains("PlayLabel: Jouer", french);
        // Zip stops at the shorter array, so the equal-length check is what makes the comparison
        // cover every label.
        Assert.Equal(english.Length, french.Length);
        Assert.All(english.Zip(french), pair => Assert.NotEqual(pair.First, pair.Second));
        // The language is stored as the enum's int value.
        Assert.Equal((int)LanguageCode.FR, Seen.Saved(dataPath).lastLanguage);
    }

    [Fact]
    public void SavedDataComesBackAfterARestart()
    {
        Start();
        Run("click Settings\nclick Audio\nclick Language\nclick French\nclick Back");
        // Next picks the second character, Courier, which is expected back after the restart; the
        // W step moves the player forward first so the best score exceeds zero.
        PlayToGameOver("click Play\nclick Next\nclick CharacterPlay\nkey W 24");
        Run("click GameOverGift\nclick OpenGift\nwait 150");
        int coins = Coins, best = GameAnalytics.GetInstance().bestScore;
        Assert.True(coins > 0 && best > 0);

        Start();
        Assert.Equal(coins, Coins);
        Assert.Equal(best, GameAnalytics.GetInstance().bestScore);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(LanguageCode.FR, Language.CurrentLanguage);
        Run("click Play");
        Assert.Contains("CharacterName: Courier", Seen.Texts(host));
    }

    [Fact]
    public void TheFirstRunTutorialShowsOnceAndIsSaved()
    {
        Start();
        Run("click Play\nclick CharacterPlay\nwait 60");
        Assert.Contains("TutorialText: Swipe to move", Seen.Texts(host));
        Run("swipe up\nwait 5");
        Assert.Contains("TutorialText: Tap to stop", Seen.Texts(host));
        Run("tap");
        Assert.Contains("TutorialText: Run into a bomb to kick it!", Seen.Texts(host));
        Assert.False(Seen.Saved(dataPath).showTutorial);

        Run("wait 310");
        Assert.DoesNotContain(Seen.Texts(host), t => t.StartsWith("TutorialText"));
        Assert.True(Seen.Saved(dataPath).showTutorial);

        Start();
        Run("click Play\nclick CharacterPlay\nwait 60");
        Assert.DoesNotContain(Seen.Texts(host), t => t.StartsWith("TutorialText"));
    }

    [Fact]
    public void SharePhotoSavesAPngAndSharesIt()
    {
        Start();
        PlayToGameOver();
        Run("click SharePhoto");

        // The sharing plugin records the image path; the file must lie under dataPath.
        string path = VoxelBusters.NativePlugins.NPBinding.Sharing.LastImagePath;
        Assert.NotNull(path);
        Assert.StartsWith(dataPath, path);
        byte[] png = File.ReadAllBytes(path);
        // Only the first four bytes are compared, which are the PNG signature's start.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
    }

    [Fact]
    public void ChoosingACharacterSendsItsName()
    {
        Start();
        Run("click Play\nclick Next\nclick CharacterPlay");
        Assert.Contains(UnityEngine.Analytics.Analytics.Events,
            e => e.Key == "selectedCharacter" && (string)e.Value["character"] == "Courier");
    }

    [Fact]
    public void AnAdForCoinsPaysFifteenOrAlertsWhenNoAdIsThere()
    {
        Start();
        PlayToGameOver();
        // With no ad available the game prints "Ad Failed" and pays nothing.
        Services.AdNetwork.Available = false;
        int before = Coins;
        string printed = Seen.Errors(() => Run("click AdForCoins\nwait 240"));
        Assert.Contains("Ad Failed", printed);
        Assert.Equal(before, Coins);

        Services.AdNetwork.Available = true;
        // Going home and losing again brings the ad button back for the second try.
        Run("click GameOverHome");
        PlayToGameOver();
        before = Coins;
        // The reward is not paid after 120 frames but is paid within 70 more.
        Run("click AdForCoins\nwait 120");
        Assert.Equal(before, Coins);
        Run("wait 70");
        Assert.Equal(before + 15, Coins);
    }
}
