/*
 * Loops a tap hint without moving the finger. Init wires three timers and must run before Play.
 * Play shows the finger lifted for duration, then it shows touched for pauseDuration, then lifted
 * again for duration, and the last timer calls Play to repeat. Stop halts all three timers and
 * hides the finger.
 */
using UnityEngine;



public class StopAnimationTutorial : MonoBehaviour, ITutorial
{
	enum AnimationState{
		SHOWING_OFF, SHOWING_ON
	}
	
	public Finger finger;
	RectTransform fingerTransform;
	public float duration;
	public float pauseDuration;
	public Vector2 moveBy;
	Timer fingerOffAtStart;
	Timer fingerDown;
	Timer fingerOffAtEnd;

	Vector2 startPosition;
	AnimationState currentAnimationState;
	
	public  void Init()
	{
		fingerTransform  = finger.GetComponent<RectTransform> ();
		startPosition = fingerTransform.anchoredPosition;
		fingerOffAtStart = new Timer (duration, false);
		fingerOffAtStart.Notified+= FingerOffAtStartFinished;
		fingerDown = new Timer (pauseDuration, false);
		fingerDown.Notified+= FingerDownFinished;
		fingerOffAtEnd = new Timer (duration, false);
		fingerOffAtEnd.Notified+= FingerOffAtEndFinished;
		currentAnimationState = AnimationState.SHOWING_OFF;
	}

	void FingerDownFinished(TimerNotification notifcation)
	{
		finger.ShowFingerOff ();
		// Starts the last lifted phase, whose notification restarts the loop through Play.
		fingerOffAtEnd.Start (false);
	}
	
	void FingerOffAtEndFinished(TimerNotification notifcation)
	{
		Play ();
	}
	
	void FingerOffAtStartFinished(TimerNotification notifcation)
	{
		fingerDown.Start(false);
		// Starts the touched phase, which lasts pauseDuration.
		finger.ShowFingerTouched ();
		currentAnimationState = AnimationState.SHOWING_OFF;
	}

	public  void Play()
	{
		finger.gameObject.SetActive (true);
		currentAnimationState = AnimationState.SHOWING_ON;
		finger.ShowFingerOff ();
		fingerOffAtStart.Start (false);
	}
	
	
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	
	public  void Stop()
	{
		fingerOffAtEnd.Stop ();
		fingerOffAtStart.Stop ();
		fingerDown.Stop ();
		currentAnimationState = AnimationState.SHOWING_OFF;
		finger.gameObject.SetActive (false);
	}
	
	public string GetText()
	{
		return Language.Get ("TUTORIAL_2");
	}
}
