/*
 * Keeps a public Animator reference, and Unity requires an Animator component alongside.
 */
using UnityEngine;
[RequireComponent(typeof(Animator))]
class AnimationService : MonoBehaviour {
	#region Members
	public Animator animator;
	#endregion

}
