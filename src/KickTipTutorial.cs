/*
 * A tutorial step that starts and stops a tip timer built by Init, which must run first, and
 * returns the localized TUTORIAL_5 text.
 */
using UnityEngine;

public class KickTipTutorial : MonoBehaviour, ITutorial
{
	public Timer showTipTimer;
	public float tipTime = 5;
	public void Init()
	{
		showTipTimer = new Timer (tipTime, false);
	}

	public void Play()
	{
		showTipTimer.Start (false);
	}
	public void Stop()
	{
		showTipTimer.Stop ();
	}
	public string GetText()
	{
		return Language.Get ("TUTORIAL_5");
	}
}
