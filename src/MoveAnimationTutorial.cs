/*
 * Loops a finger hint that slides by moveBy. Init records the start position and wires three
 * timers, and it must run before Play. Play resets the finger, shows it lifted and starts the
 * start pause. When that pause ends, the finger shows as touched and the move timer runs while
 * Update eases the position. The end pause then calls Play again, repeating until Stop halts all
 * the timers and hides the finger.
 */
using UnityEngine;

public class MoveAnimationTutorial : MonoBehaviour, ITutorial
{
	enum AnimationState{
		STOPPED, MOVING_UP, PAUSED
	}
	
	
	public Finger Finger;
	RectTransform fingerTransform;
	public float duration;
	public float pauseAtStartDuration;
	public float pauseAtEndDuration;
	public Vector2 moveBy;
	Timer pauseAtStartTimer;
	Timer moveAnimationTimer;
	Timer pauseAtEndTimer;
	Vector2 startPosition;
	AnimationState currentAnimationState;
	
	public  void Init()
	{
		fingerTransform  = Finger.GetComponent<RectTransform> ();
		startPosition = fingerTransform.anchoredPosition;
		pauseAtStartTimer = new Timer (pauseAtStartDuration, false);
		pauseAtStartTimer.Notified+= PauseAtStartFinished;
		moveAnimationTimer = new Timer (duration, false);
		moveAnimationTimer.Notified+= AnimationFinished;
		pauseAtEndTimer = new Timer (pauseAtEndDuration, false);
		pauseAtEndTimer.Notified+= PauseAtEndFinished;
		currentAnimationState = AnimationState.STOPPED;
	}
	
	/// <summary>
	/// Cubic ease-in-out over 0 to 1. For k of 0.25, doubling gives 0.5, and 0.5 × 0.125 = 0.0625.
	/// For k of 0.75, the value after subtracting 2 is -0.5, and 0.5 × (-0.125 + 2) = 0.9375.
	/// </summary>
	public  float InOut (float k){
		if((k*=2) < 1) return 0.5f*k*k*k;
		return 0.5f*((k-=2)*k*k + 2);
	}
	
	void PauseAtStartFinished(TimerNotification notifcation)
	{
		currentAnimationState = AnimationState.MOVING_UP;
		moveAnimationTimer.Start (false);
		Finger.ShowFingerTouched();
	}
	
	void PauseAtEndFinished(TimerNotification notifcation)
	{
		currentAnimationState = AnimationState.MOVING_UP;
		Play ();
	}
	
	
	void AnimationFinished(TimerNotification notifcation)
	{
		// The end pause starts only if the finger is still moving, so a move notification arriving
		// after Stop has set PAUSED does not restart the loop.
		if (currentAnimationState == AnimationState.MOVING_UP) {
			pauseAtEndTimer.Start (false);
			currentAnimationState = AnimationState.PAUSED;
		}
	}
	
	public  void Play()
	{
		Finger.gameObject.SetActive (true);
		fingerTransform.anchoredPosition = startPosition;
		currentAnimationState = AnimationState.PAUSED;
		Finger.ShowFingerOff();
		pauseAtStartTimer.Start (false);
	}
	
	
	
	// Update is called once per frame
	void Update () {
		if (currentAnimationState == AnimationState.MOVING_UP) {
			float completion = moveAnimationTimer.GetCompletion();
			// Position is eased along the line from startPosition to startPosition + moveBy by the
			// timer's completion.
			fingerTransform.anchoredPosition= Vector2.Lerp(startPosition, startPosition + moveBy, InOut(completion));
		}
	}
	
	
	
	public  void Stop()
	{
		pauseAtStartTimer.Stop ();
		moveAnimationTimer.Stop ();
		pauseAtEndTimer.Stop ();
		currentAnimationState = AnimationState.PAUSED;
		Finger.gameObject.SetActive (false);
	}
	
	public string GetText()
	{
		return Language.Get ("TUTORIAL_1");
	}
}
