/*
 * Shows a continue offer after a run ends, with a ten-second countdown. The player can either
 * spend 15 coins or watch a rewarded video to respawn. Show opens the screen, restarts the shared
 * timer and subscribes to video events, and Hide stops the timer and unsubscribes. Either the
 * timer running out or any video result other than FINISHED leads to the game over menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueScreen : MonoBehaviour 
{
    /// <summary>
    /// The instance of the UI
    /// </summary>
    public static GameOverTaskBar Instance;
    public Text txtCountdown;
    public GameObject spendCoins;

    Timer countdownTimer;
    int countTime = 10;

    public void Show()
    {
        gameObject.SetActive(true);
        // The spend button only appears when the balance covers the 15 coins that SpendCoins
        // withdraws.
        if(Bank.GetInstance().GetCoinBalance() >= 15){
            spendCoins.SetActive(true);
        }else{
            spendCoins.SetActive(false);
        }
        // The timer is built once and reused, so the tick handler is attached only once however
        // often the screen reopens.
        if(countdownTimer == null)
        {
            countdownTimer = new Timer(countTime,false);
            countdownTimer.Notified += new TimerEventHandler(OnTimerTick);
        }

        txtCountdown.text = "" + countTime;
        countdownTimer.Start(false);

        // Hide removes this handler, so each Show needs a matching Hide to avoid duplicate calls.
        VideoAds.Instance.Notified += new VideoAds.VideoEventHandler(OnVideoEvent);
    }

    void OnVideoEvent(VideoAds.VideoNotification notification){
        Debug.LogError("Vid event");
        switch(notification){

            case VideoAds.VideoNotification.FINISHED:
                Continue();
            break;
            default:
                MenuFlow.Instance.ShowGameOverMenuScreen();
            break;

        }
    }

    void OnTimerTick(TimerNotification notification)
    {
        Hide();
        MenuFlow.Instance.ShowGameOverMenuScreen();
    }

    public void PlayAd()
    {
        if(VideoAds.Instance.ShowRewardedAd())
        {
            // The countdown pauses so it cannot expire while the ad plays, and OnVideoEvent then
            // picks the outcome.
            countdownTimer.Pause();
        }else{
            Hide();
            MenuFlow.Instance.ShowGameOverMenuScreen();
        }
    }

    public void SpendCoins()
    {
        Bank.GetInstance().WithdrawCoins(15);
        Continue();
    }

    void Continue()
    {
        MenuFlow.Instance.ShowContinueResumeScreen();
        Hide();
        Main.Instance.Respawn();
    }

    void Update()
    {
        // At 35% completion, (int)(0.35 * 10) is 3, so the label shows 7.
        int seconds = countTime - (int)(countdownTimer.GetCompletion() * countTime);
        txtCountdown.text = "" + seconds;
    }

    public void Hide()
    {
        if(countdownTimer != null)
        {
            countdownTimer.Stop();
        }
        VideoAds.Instance.Notified -= OnVideoEvent;
        gameObject.SetActive(false);
    }

}
