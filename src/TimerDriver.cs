using UnityEngine;

/// <summary>
/// Hidden behaviour that Timer creates on first use; it advances every started timer once a frame.
/// </summary>
public class TimerDriver : MonoBehaviour
{
    void Update()
    {
        Timer.AdvanceAll();
    }
}
