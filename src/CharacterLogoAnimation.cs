/*
 * Starts the logo character's running and navigating animation in unscaled time, so it still plays
 * when the time scale is zero; objects without an Animator are skipped.
 */
using UnityEngine;


public class CharacterLogoAnimation : MonoBehaviour
{
    private Animator animator; 

    // Use this for initialization
    void Start ()
    {
        StartAnimation();
	}

    public void StartAnimation()
    {
        animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            animator.SetBool("Running", true);
            animator.SetBool("Navigating", true);
        }
    }
	
	// Update is called once per frame
	void Update () {
        
    }
}
