using UnityEngine;
using UnityEngine.UI;

public class GameOverMiddleBar : MonoBehaviour 
{

    /// <summary>
    /// Represents the different states that the middle bar can be showing
    /// </summary>
    enum GameOverMiddleState
    {
        SHOWING_FREE_GIFT, //Showing a prize image
        SHOWING_PROGRESS,//Showing the player's progress towards an achievements
        SHOWING_TIME_REMAINING,//Showing the time remaining in until the next free coin gift
    }

    /// <summary>
    /// The container for the achievement progress
    /// </summary>
    public GameObject progressAchievement;
    public GameObject winAPrize;//show the prize to the player. EG '2000 coin jackpot'
    /// <summary>
    /// The container for the time remaining until the next gift
    /// </summary>
    public GameObject dailyReward;
    /// <summary>
    /// Represents the time remaining until the next gift
    /// </summary>
    public Text timeRemainingToNextGift;
    /// <summary>
    /// Represents the achievement progress in text form. EG '5 of 10 Houses Jumped'
    /// </summary>
    public Text progressAchievementText;
    /// <summary>
    /// The ui controller for the middle section of the UI.
    /// </summary>
    EMOpenCloseMotion motion;
    /// <summary>
    /// Determines what the middle bar is currently showing.
    /// </summary>
    GameOverMiddleState state;
	/// <summary>
    /// Caches a reference to the EMOpenCloseMotion component which allows opening and closing of the UI.
    /// </summary>
    public void Awake()
    {
        motion = GetComponent<EMOpenCloseMotion>();
    }

    /// <summary>
    /// Each Show method calls this first so that only one of the three containers is ever active.
    /// </summary>
    void CloseButtons(){
        dailyReward.SetActive(false);
        winAPrize.SetActive(false);
        progressAchievement.SetActive(false);
    }
    /// <summary>
    /// Closes the middle bar
    /// </summary>
    public void Close()
    {
        motion.Close();
    }
    public void ShowFreeGift()
    {
        CloseButtons();
        state = GameOverMiddleState.SHOWING_FREE_GIFT;
        winAPrize.SetActive(true);
        motion.Open();
    }

    public void ShowTimeRemaingForFreeGift()
    {
        CloseButtons();
        state = GameOverMiddleState.SHOWING_TIME_REMAINING;
        dailyReward.SetActive(true);
        // Set once here so the text is correct on the first frame, and then refreshed every frame
        // by Update.
        timeRemainingToNextGift.text = GetGiftRemainingTime();
        motion.Open();
    }

    string GetGiftRemainingTime()
    {
        System.TimeSpan remainingTime = CoinGift.GetTimeRemaining();
        // Days are dropped and fields are not zero-padded, so 1 h 5 min 3 s shows as "1:5:3".
        string formatted = string.Format("{0}:{1}:{2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        return formatted;
    }

    void Update()
    {
        // Only the timer view changes over time; the other states keep fixed text.
        if(state == GameOverMiddleState.SHOWING_TIME_REMAINING)
        {
            timeRemainingToNextGift.text = GetGiftRemainingTime();
        }
    }

    public void ShowAchievementProgress(string text)
    {
        CloseButtons();
        state = GameOverMiddleState.SHOWING_PROGRESS;
        progressAchievement.SetActive(true);
        progressAchievementText.text = text;
        motion.Open();
    }
}
