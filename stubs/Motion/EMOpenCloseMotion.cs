// Stand-in for a third-party UI open/close motion: Open shows its GameObject, Close hides it (no animation).
using UnityEngine;

public class EMOpenCloseMotion : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
