using UnityEngine;

/// <summary>
/// The 3D objects shown over the UI: the gift box.
/// </summary>
public class ThreeDeeUIScreen : MonoBehaviour
{
    public GameObject giftBox;

    public void ShowGiftBox()
    {
        giftBox.SetActive(true);
    }

    public void HideAll()
    {
        giftBox.SetActive(false);
    }
}
