using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The bottom UI for the game over UI
/// </summary>
public class GameOverBottomBar : MonoBehaviour 
{
    /// <summary>
    /// The container for the button that lets the player earn coins by watching an ad
    /// </summary>
    public GameObject earnCoins;
    public GameObject coinsEarnt;
    /// <summary>
    /// The container for the ad connection problem message
    /// </summary>
    public GameObject connection;
    /// <summary>
    /// Represents the amount of coins earnt
    /// </summary>
    public Text coinText;
    string winAmount;
    /// <summary>
    /// The ui controller for the bottom section of the UI.
    /// </summary>
    EMOpenCloseMotion motion;
    /// <summary>
    /// Caches a reference to the EMOpenCloseMotion component which allows opening and closing of the UI.
    /// </summary>
    public void Awake()
    {
        motion = GetComponent<EMOpenCloseMotion>();
        // Every deposit stores its amount here, so ShowCoinsEarnt displays the most recent
        // deposit, not a sum.
        Bank.GetInstance().BankEvent += OnBankDeposit;
    }

    void OnBankDeposit(BankNotification notification,int amount){
        winAmount = amount.ToString();
    }

    /// <summary>
    /// Only one of the three messages is visible at a time; each Show method clears all of them
    /// first.
    /// </summary>
    void CloseButtons(){
        earnCoins.SetActive(false);
        connection.SetActive(false);
        coinsEarnt.SetActive(false);
    }
    /// <summary>
    /// Closes the bottom menu
    /// </summary>
    public void Close()
    {
        CloseButtons();
        motion.Close();
    }

    public void ShowAdButton()
    {
        CloseButtons();
        earnCoins.SetActive(true);
        motion.Open();
    }

    public void ShowCoinsEarnt()
    {
        CloseButtons();
        // winAmount stays null until a deposit has happened, so the text is empty before any coins
        // are earned.
        coinText.text = winAmount;
        coinsEarnt.SetActive(true);
        motion.Open();
    }
    /// <summary>
    /// Opens the bottom bar and shows the ad connection problem message
    /// </summary>
    public void ShowAdProblem()
    {
        CloseButtons();
        connection.SetActive(true);
        motion.Open();
    }
}
