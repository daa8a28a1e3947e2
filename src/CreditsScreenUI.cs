/*
 * Credits screen that adds nothing to its BasicScreenUI behaviour.
 */
using UnityEngine;

public class CreditsScreenUI : BasicScreenUI 
{
}
