using UnityEngine;

/// <summary>
/// The tutorials' finger: one image for the lifted finger, one for the touching finger.
/// </summary>
public class Finger : MonoBehaviour
{
    public GameObject fingerOff;
    public GameObject fingerTouched;

    public void ShowFingerOff()
    {
        fingerOff.SetActive(true);
        fingerTouched.SetActive(false);
    }

    public void ShowFingerTouched()
    {
        fingerOff.SetActive(false);
        fingerTouched.SetActive(true);
    }
}
