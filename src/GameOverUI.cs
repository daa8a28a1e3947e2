using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A class that handles which panels of the game over UI are shown
/// </summary>
public class GameOverUI : MonoBehaviour 
{
    /// <summary>
    /// A reference to hte container for the top bar
    /// </summary>
    public GameOverTopBar topRow;
    /// <summary>
    /// A reference to hte container for the middle bar
    /// </summary>
    public GameOverMiddleBar middleRow;
    /// <summary>
    /// A reference to hte container for the bottom bar
    /// </summary>
    public GameOverBottomBar bottomRow;

    public UploadImage uploadImage;
    /// <summary>
    /// A static reference to the instance of the GameOverUI class.
    /// </summary>
    public static GameOverUI Instance;

    public EMOpenCloseMotion gameOverTaskBar;
    public Camera snapShotCamera;
    public Image logo;
    /// <summary>
    /// Set's the static Instance of the UI
    /// </summary>
    void Awake()
    {
        // Set in Awake so other objects can reach Instance from their Start.
        Instance = this;
    }

    public void ClearAndReset()
    {
        uploadImage.ResetAndClear();
    }

    void Update()
    {
    }

    public void HideAll()
    {
        HideTopRowItems();
        HideMiddleRowItems();
        HideBottomRowItems();
        // Removes the handler that ShowAd(true) adds, so coins from a later ad are not paid out by
        // this screen.
        VideoAds.Instance.Notified -= OnVideoAd;
    }

    void HideTopRowItems()
    {
        topRow.Close();
    }

    void HideMiddleRowItems()
    {
        middleRow.Close();
    }

    public void HideBottomRowItems()
    {
        bottomRow.Close();
    }

    public void ShowADPanel()
    {
        HideBottomRowItems();
        bottomRow.ShowAdButton();
    }

    /// <summary>
    /// With bank true, a finished ad deposits coins through OnVideoAd. The handler is added before
    /// the ad starts so the finish event is not missed.
    /// </summary>
    public void ShowAd(bool bank = false)
    {
        if(bank)
        {
            VideoAds.Instance.Notified += OnVideoAd;
        }
        if(VideoAds.Instance.ShowRewardedAd() == true)
        {
            
        }else
        {
            NativeUI.ShowAlertDialogWithSingleButton("Ad Failed","Could not connect","OK");
        }
        HideBottomRowItems();
    }

    void OnVideoAd(VideoAds.VideoNotification notification)
    {
        switch(notification)
        {
            case VideoAds.VideoNotification.FINISHED:
                // Pays 15 coins, the same amount that ContinueScreen costs.
                Bank.GetInstance().DepositCoins(15);
            break;
        }
    }

    public void ShowCoinsEarntPanel()
    {
        HideBottomRowItems();
        bottomRow.ShowCoinsEarnt();
    }

    public void ShowAdProblem()
    {
        HideBottomRowItems();
        bottomRow.ShowAdProblem();
    }

    public void ShowRateUsPanel()
    {
        HideBottomRowItems();
        topRow.ShowRateUs();
    }

    public void ShowFreeGiftPanel()
    {
        HideMiddleRowItems();
        middleRow.ShowFreeGift();
    }

    public void ShowAchievementProgressPanel(string text)
    {
        HideMiddleRowItems();
        middleRow.ShowAchievementProgress(text);
    }

    public void ShowTimeUntilFreeGift()
    {
        HideMiddleRowItems();
        middleRow.ShowTimeRemaingForFreeGift();
    }

    public void ShowQuestCompletion()
    {
        HideMiddleRowItems();
    }

    public void ShowWinAPrizePanel()
    {
        HideTopRowItems();
        topRow.ShowWinAPrize();
    }

    public void ShowCoinsRemainingToWinAPrize()
    {
        HideTopRowItems();
        // The prize target is 100 coins; a balance of 45 gives 55 coins to go.
        int coinsRemainingToPrize = 100-Bank.GetInstance().GetCoinBalance();
        topRow.ShowCoinsToGO(coinsRemainingToPrize);
    }

    public void ShowTaskBar()
    {
        gameOverTaskBar.Open();
    }

    public void HideTaskBar()
    {
        gameOverTaskBar.Close();
    }

    public void CreateHighScoreScreen(Texture2D premadeImage)
    {
    }
}
