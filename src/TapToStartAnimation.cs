/*
 * Loops a tap-to-start finger hint with the same three-timer cycle: lifted for duration, touched
 * for pauseDuration, then lifted again before Play repeats. The timers are built in Awake, so Play
 * can be called straight away. Stop halts every timer and hides the finger, and GetText supplies
 * no tutorial text.
 */
using UnityEngine;

public class TapToStartAnimation : MonoBehaviour, ITutorial {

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
	
	public   void Awake()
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
		fingerOffAtEnd.Start (false);
	}
	
	void FingerOffAtEndFinished(TimerNotification notifcation)
	{
		// Restarting through Play keeps the cycle going until Stop is called.
		Play ();
	}
	
	void FingerOffAtStartFinished(TimerNotification notifcation)
	{
		fingerDown.Start(false);
		finger.ShowFingerTouched ();
		currentAnimationState = AnimationState.SHOWING_OFF;
	}
	
	public void Play()
	{
		finger.gameObject.SetActive (true);
		currentAnimationState = AnimationState.SHOWING_ON;
		finger.ShowFingerOff ();
		fingerOffAtStart.Start (false);
	}
	

	
	public void Stop()
	{
		fingerOffAtEnd.Stop ();
		fingerOffAtStart.Stop ();
		fingerDown.Stop ();
		currentAnimationState = AnimationState.SHOWING_OFF;
		finger.gameObject.SetActive (false);
	}

	public string GetText()
	{
		return string.Empty;
	}
}
