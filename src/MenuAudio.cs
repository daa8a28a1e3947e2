/*
 * Sets ignoreListenerPause on the AudioSources on this object and its children, so they keep
 * playing while AudioListener.pause silences other audio.
 */
using UnityEngine;

public class MenuAudio : MonoBehaviour 
{
    void Awake()
    {
        AudioSource[] GetComponents = this.GetComponents<AudioSource>();
        AudioSource[]GetComponentsInChildren = this.GetComponentsInChildren<AudioSource>();
        for(int i =0 ; i < GetComponents.Length; i++)
        {
            GetComponents[i].ignoreListenerPause = true;
        }
        // Only sources that exist when Awake runs are changed; sources added later keep the
        // default behaviour and pause with the listener.
        for(int i =0 ; i<GetComponentsInChildren.Length; i++)
        {
            GetComponentsInChildren[i].ignoreListenerPause = true;
        }
    }

    // Update is called once per frame
    void Update () 
    {
    
    }
}
