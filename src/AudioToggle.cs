using UnityEngine;
using UnityEngine.UI;


// This script is for switching between on and off states of a toggle, controlling two sprites
// that are either enabled or disabled. It can be controlled either via the UI using ToggleAudio,
// or directly using TurnOnAudio and TurnOffAudio
public class AudioToggle : MonoBehaviour
{
    public Image Off;
    public Image On;

    private bool audioOn = true;
    // Use this for initialization
    void Start ()
    {
        // Restores the stored setting and applies it to the sprites and the volume.
        audioOn = GameAnalytics.GetInstance().audioOn;
        if (audioOn) {
            TurnOnAudio ();
        }else {
            TurnOffAudio();
        }
    }

    public void TurnOffAudio()
	{
        audioOn = false;
        // Writes the flag back, but only ToggleAudio saves it to disk.
        GameAnalytics.GetInstance().audioOn = audioOn;
        Off.enabled = true;
        On.enabled = false;
        // AudioListener.volume is global, so this mutes every sound in the game.
        AudioListener.volume = 0;
        
    }

    public void ToggleAudio()
    {
        
        if (audioOn)
        {
            TurnOffAudio();
        }
        else
        {
            TurnOnAudio();
        }
        // Saved only on a UI toggle. Direct calls to the Turn methods are not persisted.
        DataManager.GetInstance().Save();
    }

    public void TurnOnAudio()
    {
        audioOn = true;
        GameAnalytics.GetInstance().audioOn = audioOn;
        Off.enabled = false;
        On.enabled = true;
        AudioListener.volume = 1;
    }
}
