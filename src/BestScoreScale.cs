/*
 * Plays the assigned text scale animation whenever Enlarge is called.
 */
using UnityEngine;

public class BestScoreScale : MonoBehaviour {
    public TextMeshAnimateScale animateScale;
	public void Enlarge ()
    {
        animateScale.Play();
	}
}
