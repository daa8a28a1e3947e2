using UnityEngine;

/// <summary>
/// Which screen is up. Each Show method hides the current screen, then shows its own.
/// </summary>
public class MenuFlow : MonoBehaviour
{
    public enum Screen
    {
        Start,
        CharacterSelection,
        BombSelection,
        Settings,
        Language,
        Credits,
        Gift,
        Loading,
        InGame,
        Continue,
        ContinueResume,
        GameOver
    }

    public static MenuFlow Instance;

    public BasicScreenUI startScreen;
    public CharacterSelectionUI characterSelectionScreen;
    public BombSelectionUI bombSelectionScreen;
    public SettingsScreenUI settingsScreen;
    public LanguageScreenUI languageScreen;
    public CreditsScreenUI creditsScreen;
    public CoinGiftUI giftScreen;
    public InGameUI inGameScreen;
    public ContinueScreen continueScreen;
    public ContinueResumeScreenUI continueResumeScreen;
    public GameOverUI gameOverScreen;
    public GameOverTaskBar gameOverTaskBar;

    /// <summary>
    /// The selection screens turn the main camera off; every other screen turns it back on.
    /// </summary>
    public Camera mainCamera;
    public PostProcessFilter postProcess;

    /// <summary>
    /// While not rated, every this many game overs the top row asks for a rating.
    /// </summary>
    public int gameOversBeforeRateUs = 3;

    Screen currentScreen = Screen.Start;
    bool anyShown = false;
    int gameOverCount = 0;

    void Awake()
    {
        Instance = this;
        // Inactive until shown, so its Update does not run before Show has made its timer.
        continueScreen.gameObject.SetActive(false);
    }

    public Screen GetCurrentScreen()
    {
        return currentScreen;
    }

    public void ShowStartScreen()
    {
        SetScreen(Screen.Start);
        startScreen.Show();
    }

    public void ShowCharacterSelectionScreen()
    {
        SetScreen(Screen.CharacterSelection);
        characterSelectionScreen.Show();
    }

    public void ShowBombSelectionScreen()
    {
        SetScreen(Screen.BombSelection);
        bombSelectionScreen.Show();
    }

    public void ShowSettingsScreen()
    {
        SetScreen(Screen.Settings);
        settingsScreen.Show();
    }

    public void ShowLanguageScreen()
    {
        SetScreen(Screen.Language);
        languageScreen.Show();
    }

    public void ShowCreditsScreen()
    {
        SetScreen(Screen.Credits);
        creditsScreen.Show();
    }

    /// <summary>
    /// Opens only while a free gift is due; otherwise the current screen stays.
    /// </summary>
    public void ShowGiftScreen()
    {
        if (!CoinGift.ShouldGetFreeGift())
        {
            return;
        }
        SetScreen(Screen.Gift);
        giftScreen.Show();
    }

    public void ShowInGameScreen()
    {
        SetScreen(Screen.InGame);
        inGameScreen.Show();
    }

    /// <summary>
    /// Shown when the player dies.
    /// </summary>
    public void ShowContinueScreen()
    {
        SetScreen(Screen.Continue);
        continueScreen.Show();
    }

    /// <summary>
    /// Saves (the best score among it), then shows the game over rows and the task bar.
    /// </summary>
    public void ShowGameOverMenuScreen()
    {
        SetScreen(Screen.GameOver);
        gameOverCount++;
        DataManager.GetInstance().Save();

        GameAnalytics analytics = GameAnalytics.GetInstance();
        if (!analytics.hasRated && gameOversBeforeRateUs > 0 && gameOverCount % gameOversBeforeRateUs == 0)
        {
            gameOverScreen.ShowRateUsPanel();
        }
        else if (Bank.GetInstance().GetCoinBalance() >= 100)
        {
            gameOverScreen.ShowWinAPrizePanel();
        }
        else
        {
            gameOverScreen.ShowCoinsRemainingToWinAPrize();
        }

        if (CoinGift.ShouldGetFreeGift())
        {
            gameOverScreen.ShowFreeGiftPanel();
        }
        else
        {
            gameOverScreen.ShowTimeUntilFreeGift();
        }

        gameOverScreen.ShowADPanel();
        gameOverTaskBar.Show();
    }

    /// <summary>
    /// The 3-2-1 before play goes on after a continue.
    /// </summary>
    public void ShowContinueResumeScreen()
    {
        SetScreen(Screen.ContinueResume);
        continueResumeScreen.Show();
    }

    /// <summary>
    /// Called when the 3-2-1 has ended: back in game.
    /// </summary>
    public void HideContinueResumeScreen()
    {
        ShowInGameScreen();
    }

    /// <summary>
    /// Hides the current screen (every screen the first time, so only one is ever up) and makes
    /// the given one current. The game is paused (timeScale 0) while the continue countdowns run.
    /// </summary>
    void SetScreen(Screen screen)
    {
        if (!anyShown)
        {
            anyShown = true;
            foreach (Screen s in System.Enum.GetValues(typeof(Screen)))
            {
                HideScreen(s);
            }
        }
        else
        {
            HideScreen(currentScreen);
        }

        if (screen != Screen.CharacterSelection && screen != Screen.BombSelection)
        {
            mainCamera.enabled = true;
            postProcess.SetCameras(mainCamera, null);
        }
        Time.timeScale = (screen == Screen.Continue || screen == Screen.ContinueResume) ? 0f : 1f;
        currentScreen = screen;
    }

    void HideScreen(Screen screen)
    {
        switch (screen)
        {
            case Screen.Start:
                startScreen.Hide();
                break;
            case Screen.CharacterSelection:
                characterSelectionScreen.Hide();
                break;
            case Screen.BombSelection:
                bombSelectionScreen.Hide();
                break;
            case Screen.Settings:
                settingsScreen.Hide();
                break;
            case Screen.Language:
                languageScreen.Hide();
                break;
            case Screen.Credits:
                creditsScreen.Hide();
                break;
            case Screen.Gift:
                giftScreen.Hide();
                break;
            case Screen.InGame:
                inGameScreen.Hide();
                break;
            case Screen.Continue:
                continueScreen.Hide();
                break;
            case Screen.ContinueResume:
                continueResumeScreen.Hide();
                break;
            case Screen.GameOver:
                gameOverScreen.HideAll();
                gameOverScreen.ClearAndReset();
                gameOverScreen.uploadImage.HideScreenshotButton();
                gameOverTaskBar.Hide();
                break;
        }
    }
}
