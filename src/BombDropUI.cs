/*
 * Keeps a UI marker over the player on the WorldUI canvas and shows bomb drop progress as a
 * draining circle. Awake publishes the instance, and Start reparents this object under that
 * canvas, builds the flash timer and calls Reset. Callers report progress through UpdateFill.
 * Reaching 1 lights the flash icon and starts the timer, and its notification calls Reset to hide
 * the marker and refill the circle.
 */
using UnityEngine;
using UnityEngine.UI;

public class BombDropUI : MonoBehaviour
{
    public GameObject player;
    Canvas canvas;
    Camera worldCamera;
    public Vector2 uiOffset;
    public Image circle;
    public Image iconFlash;
    public float durationOfIconFlash;

    Timer timer;

    RectTransform canvasRect;
    public GameObject uiElement;
    RectTransform uiElementTranform;

    public static BombDropUI Instance;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        canvas = WorldUI.Instance.GetComponent<Canvas>();
        this.gameObject.transform.SetParent(canvas.transform);
        worldCamera = Camera.main;
        timer = new Timer(durationOfIconFlash, false);
        timer.Notified += TimerComplete;
        canvasRect = canvas.GetComponent<RectTransform>();
        uiElementTranform = uiElement.GetComponent<RectTransform>();
        uiElementTranform.localScale = new Vector3(1,1,1);
        Reset();
    }

    public void Show()
    {
        uiElement.SetActive(true);
        Update();
    }

    public void Hide()
    {
        uiElement.SetActive(false);
    }

    void TimerComplete(TimerNotification notification)
    {
        Reset();
    }


    public void Reset()
    {
        uiElement.SetActive(false);
        iconFlash.enabled = false;
        circle.fillAmount = 1;
        timer.Stop();
    }

    public void UpdateFill(float p)
    {
        // The fill drains as progress rises, so p of 0.25 leaves 0.75 of the circle.
        circle.fillAmount = 1 - p;
        if (p >= 1)
        {
            iconFlash.enabled = true;
            // This guard stops repeated full-progress calls from restarting the flash timer every
            // frame.
            if (!timer.HasStarted)
            {
                timer.Start(false);
            }
        }           
    }
    

    // Update is called once per frame
    void Update ()
    {
        // Viewport coordinates run from 0 to 1. Scaling by the canvas size and subtracting half of
        // it gives an offset from the canvas centre, so x of 0.75 on an 800-wide canvas gives 200.
        var viewportPosition = worldCamera.WorldToViewportPoint(player.transform.position);
        var worldObject_ScreenPosition = new Vector2(
        ((viewportPosition.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f)),
        ((viewportPosition.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f)));
        uiElementTranform.anchoredPosition = worldObject_ScreenPosition + uiOffset;
    }
}
