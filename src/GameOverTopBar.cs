using UnityEngine;
using UnityEngine.UI;
public class GameOverTopBar : MonoBehaviour 
{
    /// <summary>
    /// The container for the rate us message
    /// </summary>
    public GameObject rateUs;
    /// <summary>
    /// The container for the 'X coins to go' message
    /// </summary>
    public GameObject coinsToGo;
    /// <summary>
    /// The container for the win a prize message
    /// </summary>
    public GameObject winAPrize;

    /// <summary>
    /// 'X coins to go' text
    /// </summary>
    public Text txtCoinsToGo;

    EMOpenCloseMotion motion;
    /// <summary>
    /// Caches a reference to the EMOpenCloseMotion component which allows opening and closing of the UI.
    /// </summary>
    public void Awake()
    {
        motion = GetComponent<EMOpenCloseMotion>();
    }

    /// <summary>
    /// Only animates the bar shut; the active message is kept for the next Open.
    /// </summary>
    public void Close()
    {
        motion.Close();
    }

    /// <summary>
    /// Makes sure that only one of the three messages is ever visible.
    /// </summary>
    void CloseButtons()
    {
        rateUs.SetActive(false);
        coinsToGo.SetActive(false);
        winAPrize.SetActive(false);
    }
    /// <summary>
    /// Allows the player to rate the app on the google play / app store
    /// </summary>
    public void ShowRateUs()
    {
        CloseButtons();
        rateUs.SetActive(true);
        motion.Open();
    }
    /// <summary>
    /// Shows the 'x Coins To Go' message. EG '55 Coins To Go'
    /// </summary>
    /// <param name="coins">The amount of coins the text represents</param>
    public void ShowCoinsToGO(int coins)
    {
        CloseButtons();
        // The count is not clamped, so a balance above the target shows a negative number.
        txtCoinsToGo.text = Language.Get("COINS_TO_GO") + ": " + coins.ToString();
        coinsToGo.SetActive(true);
        motion.Open();
    }
    /// <summary>
    /// Displays to the player what the next prize is
    /// </summary>
    public void ShowWinAPrize()
    {
        CloseButtons();
        winAPrize.SetActive(true);
        motion.Open();
    }
}
