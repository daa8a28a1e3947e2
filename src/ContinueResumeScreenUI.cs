/*
 * Shows a hidden countdown overlay, redraws the remaining seconds each frame, and when the timer
 * notifies it hides itself and tells MenuFlow to close the continue screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueResumeScreenUI : MonoBehaviour {
	public Text txtCountdown;
	
	private Timer countdownTimer;
	private int countTime = 3;
	
	
	public ContinueResumeScreenUI(){
	}
	
	public void Show(){
		gameObject.SetActive(true);

		// The timer is created once, so later Show calls reuse it without adding duplicate
		// OnTimerTick handlers.
		if(null == countdownTimer){
			countdownTimer = new Timer(countTime, false);
			countdownTimer.Notified += OnTimerTick;
		}

		txtCountdown.text = countTime.ToString();
		
		countdownTimer.Start(false);
	}

	void OnTimerTick(TimerNotification notification){
		Hide();
		
		MenuFlow.Instance.HideContinueResumeScreen();
	}

	// Use this for initialization
	void Awake () {
		// Starting inactive keeps Update from running before Show creates the timer.
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		// For example, a completion of 0.5 gives 3 - (int)1.5 = 2.
		int seconds = countTime - (int)(countdownTimer.GetCompletion() * countTime);
		txtCountdown.text = seconds.ToString();
	}
	
	public void Hide(){
		if(null != countdownTimer){
			countdownTimer.Stop();
		}
	
		gameObject.SetActive(false);
	}
}
