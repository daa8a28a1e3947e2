using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class InGameUI : MonoBehaviour 
{
    /// <summary>
    /// The instance of the UI
    /// </summary>
    public static InGameUI Instance;

    /// <summary>
    /// Shows the player the distance reached already
    /// </summary>
    public Text txtDistance;
    /// <summary>
    /// Shows the player their best distance
    /// </summary>
    public BestScoreScale bestDistanceScale;
    /// <summary>
    /// Shows the player their best distance
    /// </summary>
    public TextMeshProUGUI txtBestDistance;
    /// <summary>
    /// Shows the coins available in the bank
    /// </summary>
    public TextMeshProUGUI txtCoins;

    /// <summary>
    /// UI animator
    /// </summary>
    public EMOpenCloseMotion panel;

    public TextMeshAnimateScale uiScalePop;

    /// <summary>
    /// Determines if the player is recieving live updates of the UI
    /// </summary>
    bool enabledUI = false;
    /// <summary>
    /// Determines if the player has achieved a new best straight away
    /// </summary>
    bool beantenBest = false;
    public bool BeantenBest
    {
        get
        {
            return beantenBest;
        }
    }
    /// <summary>
    /// Store the previousbest score whilst the player is playing
    /// </summary>
    int previousBest;

    /// <summary>
    /// Set's the static Instance of the UI
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Bank.GetInstance().BankEvent += CoinsAdded;
        txtCoins.text = Bank.GetInstance().GetCoinBalance().ToString();
        // The best score at start of play; Update checks against it to detect a new best during
        // the run.
        previousBest = GameAnalytics.GetInstance().bestScore;
        SetBestDistance(previousBest);
    }

    void SetBestDistance(int distance)
    {
        txtBestDistance.text = "BEST " + distance.ToString();
    }

    void CoinsAdded(BankNotification notification,int amount)
    {
		// Deposits also play the scale pop; withdrawals only update the number.
		if (notification == BankNotification.COINS_DEPOSITED)
		{
            uiScalePop.Play();
            txtCoins.text = Bank.GetInstance().GetCoinBalance().ToString();
        }
        else if (notification == BankNotification.COINS_WITHDRAWN)
        {
            txtCoins.text = Bank.GetInstance().GetCoinBalance().ToString();
        }
    }
    /// <summary>
    /// Constantly update the UI
    /// </summary>
    void Update()
    {
        // Distance and best score update only between Show and Hide.
        if(enabledUI)
        {
            txtDistance.text = Player.Instance.GetDistanceReached().ToString();

            int best = GameAnalytics.GetInstance().bestScore;
            // previousBest moves up with each rise, so the label only changes when the best score
            // goes up again.
            if (best > previousBest)
            {
                SetBestDistance(best);
                // The banner fade and enlarge happen once per run, until Reset clears beantenBest.
                if(!beantenBest){
                    BestScoreBanner.Instance.FadeOut();
                    beantenBest = true;
                    bestDistanceScale.Enlarge();
                }
                previousBest = best;
            }
        }
    }
    /// <summary>
    /// Resets the UI to it's default state
    /// </summary>
    public void Reset()
    {
        beantenBest = false;
    }
    /// <summary>
    /// Shows the UI
    /// </summary>
    public void Show()
    {
        enabledUI = true;
        panel.Open();
    }
    /// <summary>
    /// Hides the UI
    /// </summary>
    public void Hide()
    {
        enabledUI = false;
        panel.Close();
    }
}
