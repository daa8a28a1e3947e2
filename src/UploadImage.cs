/*
 * Takes a screenshot as a polaroid image on the canvas, saves it to disk and opens the native
 * share sheet with a score message. TakePhoto builds the polaroid only once, and later calls
 * replay the enlarge animation. ShowPhoto and HidePhoto restart hideTimer and set the state,
 * Update advances the matching animation each frame, and the timer's Notified callback applies a
 * final pose and returns to IDLE. TakePhoto must run first, because it sets photoRect, which both
 * animations move.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class UploadImage : MonoBehaviour {
    public GameObject canvas;
    public GameObject screenshotbutton;
    /// <summary>
    /// Its completion fraction drives both animations.
    /// </summary>
    private Timer hideTimer;
    public float hideDuration = 1.0f;
    UploadImageState state = UploadImageState.IDLE;

    /// <summary>
    /// Static, so all instances share it, and each Start replaces it.
    /// </summary>
    static StringBuilder message;

    RectTransform photoRect;

    [System.NonSerialized]
    private Image polaroid;
    public Vector3 photoScale = new Vector3(0.6f, 0.6f, 0.6f);
    public Vector3 shrunkScale = new Vector3(0.1f, 0.1f, 0.1f);
    private Vector3 enlargedScale = new Vector3(0.6f, 0.6f, 0.6f);

    public float rotation = 353;
    private Quaternion enlargedRotation = Quaternion.Euler(0, 0, 353);
    private Vector2 enlargedAnchorMin = new Vector2(0.5f, 0.0f);
    private Vector2 enlargedAnchorMax = new Vector2(0.5f, 0.0f);
    private Vector2 enlargedPivot = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// Replaced in TakePhoto by half the canvas height.
    /// </summary>
    private Vector2 enlargedPosition = new Vector3(0, 30, 0);

    string filename;
    RectTransform localRect;

    private void Start() {
        message = new StringBuilder();
        localRect = GetComponent<RectTransform>();
        state = UploadImageState.IDLE;
        // Built once with hideDuration as read here.
        hideTimer = new Timer(hideDuration);
        hideTimer.Notified += OnTimerComplete;

        screenshotbutton.SetActive(false);
    }
    private void Update() {
        switch (state) {
            case UploadImageState.ENLARGING:
                updatePhotoShow();
                break;
            case UploadImageState.SHRINKING:
                updatePhotoHide();
                break;
        }
    }
    void OnTimerComplete(TimerNotification notificaiton) {
        if (state == UploadImageState.ENLARGING) {
            // Applies one last pose before going IDLE, since Update stops animating once state is
            // IDLE.
            updatePhotoShow();
        }
        else if (state == UploadImageState.SHRINKING) {
            updatePhotoHide();
        }
        state = UploadImageState.IDLE;
    }

    void updatePhotoShow() {
        var completion = hideTimer.GetCompletion();
        // Inverting completion plays the hide motion backwards: at timer start the photo is
        // shrunk, upright and near the top, and at the end it is enlarged.
        completion = 1 - completion;
        photoRect.localScale = Vector3.Lerp(enlargedScale, shrunkScale, completion);
        photoRect.localRotation = Quaternion.Lerp(enlargedRotation, Quaternion.Euler(0, 0, 0), completion);
        // Target y is this object's anchored y plus its rect height minus 100, e.g. y 0 with
        // height 400 gives 300.
        var offScreenPosition = localRect.anchoredPosition;
        offScreenPosition.y += localRect.rect.height;
        offScreenPosition.y -= 100;
        photoRect.anchoredPosition = Vector3.Lerp(enlargedPosition, offScreenPosition, completion);
    }

    void updatePhotoHide() {
        var completion = hideTimer.GetCompletion();
        photoRect.localScale = Vector3.Lerp(enlargedScale, shrunkScale, completion);
        photoRect.localRotation = Quaternion.Lerp(enlargedRotation, Quaternion.Euler(0, 0, 0), completion);
        var offScreenPosition = localRect.anchoredPosition;
        offScreenPosition.y += localRect.rect.height;
        offScreenPosition.y -= 100;
        photoRect.anchoredPosition = Vector3.Lerp(enlargedPosition, offScreenPosition, completion);
    }

    string GetMessage() {
        // With BeantenBest set, the message is the distance and a new-top-score line; otherwise it
        // is the distance followed by bestScore.
        if (InGameUI.Instance.BeantenBest) {
            // Length is cleared first because Capacity cannot be set below Length; Capacity then
            // drops to 0 and is set to 30 before appending.
            message.Length = 0;
            message.Capacity = 0;
            message.Capacity = 30;
            message.Append(Player.Instance.GetDistanceReached());
            message.Append("! New top score on #blastblitz. http://studio.example");
            return message.ToString();
        }
        message.Length = 0;
        message.Capacity = 0;
        message.Capacity = 30;
        message.Append(Player.Instance.GetDistanceReached());
        message.Append(" on #blastblitz. My top is ");
        message.Append(GameAnalytics.GetInstance().bestScore);
        message.Append(". http://studio.example");
        return message.ToString();
    }

    public void ResetAndClear() {
        // Once destruction completes, Unity's null check sees polaroid as null, so the next
        // TakePhoto builds a new photo.
        if (polaroid != null) {
            GameObject.Destroy(polaroid.gameObject);
        }
    }

    public void TakePhoto() {
        if (polaroid == null) {
            polaroid = ScreenShot.Instance.TakePhoto();
            filename = ScreenShot.Instance.ScreenShotName();
            // The sprite is saved so that the share sheet can attach it by file path.
            ScreenShot.Instance.SaveSpriteToDisk(polaroid.sprite, filename);
            polaroid.gameObject.transform.parent = canvas.transform;
            // Last sibling draws above the canvas's other children.
            polaroid.transform.SetAsLastSibling();

            photoRect = polaroid.GetComponent<RectTransform>();
            photoRect.localScale = enlargedScale;
            photoRect.localRotation = enlargedRotation;
            photoRect.anchorMin = enlargedAnchorMin;
            photoRect.anchorMax = enlargedAnchorMax;
            photoRect.pivot = enlargedPivot;
            var parentRect = polaroid.gameObject.transform.parent.GetComponent<RectTransform>();
            // With the bottom-centre anchor, a y of half the canvas height puts the photo
            // mid-canvas, e.g. 800 gives 400.
            enlargedPosition = new Vector2(0, parentRect.rect.height / 2);
            photoRect.anchoredPosition = enlargedPosition;
            ShareScreenShotUsingShareSheet();
            screenshotbutton.SetActive(true);
        }
        else {
            // The photo already exists, so the enlarge animation replays and the earlier file is
            // shared again.
            ShowPhoto();
            ShareScreenShotUsingShareSheet();
            screenshotbutton.SetActive(true);
        }
    }

    public void HideScreenshotButton() {
        screenshotbutton.SetActive(false);
    }

    public void SharePhoto() {
        ShareScreenShotUsingShareSheet();
    }

    void ShareScreenShotUsingShareSheet() {
        //View controller based sharing.
        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = GetMessage();
        // filename comes from the TakePhoto call that built the photo.
        _shareSheet.AttachImageAtPath(filename);
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, OnShareCompletion);
    }

    private void OnShareCompletion(eShareResult _result) {
    }

    public void HidePhoto() {
        HideScreenshotButton();
        // The timer restarts and the state is set here, so the next Update begins the animation
        // from completion zero.
        hideTimer.Start();
        state = UploadImageState.SHRINKING;
    }

    public void ShowPhoto() {
        HideScreenshotButton();
        hideTimer.Start();
        state = UploadImageState.ENLARGING;
    }

    /// <summary>
    /// In IDLE Update does nothing; the other two states choose which animation Update drives.
    /// </summary>
    enum UploadImageState {
        IDLE, SHRINKING, ENLARGING
    }
}
