using UnityEngine;

public class GiftBoxMeta : MonoBehaviour 
{
    /// <summary>
    /// The bottom layer of the gift
    /// </summary>
    public GameObject giftBox;
    /// <summary>
    /// Reference to the container of the layers of the gift
    /// </summary>
    public GameObject giftBoxContainer;
    /// <summary>
    /// The top layer of the gift
    /// </summary>
    public GameObject giftLid;
    /// <summary>
    /// The animation of the gift opening
    /// </summary>
    public ParticleSystem particles;
    /// <summary>
    /// Controlls the animations of the coin box
    /// </summary>
    public Animator boxAnimation;
    /// <summary>
    /// The starting position of the gift's lid
    /// </summary>
    public Vector3 startLidPosition;
    /// <summary>
    /// The starting rotation of the gift's lid
    /// </summary>
    public Quaternion startLidRotation;
    /// <summary>
    /// The starting position of the gift's bottom
    /// </summary>
    public Vector3 startBottomPosition;
    /// <summary>
    /// The starting rotation of the gift's bottom
    /// </summary>
    public Quaternion startBottomRotation;

    void Start () 
    {
        // Pose within the container, taken in Start before the first Hide, so Reset can undo the
        // lid and bottom animation wherever the box is and however it is scaled.
        startLidPosition = giftLid.transform.localPosition;
        startLidRotation = giftLid.transform.localRotation;
        startBottomPosition = giftBox.transform.localPosition;
        startBottomRotation = giftBox.transform.localRotation;
        // The gift starts hidden until Show is called.
        Hide();
    }

    /// <summary>
    /// Scales the gift within the specifed parameters
    /// </summary>
    /// <param name="minXScale">The minimum amount the gift scales on the x plane</param>
    /// <param name="maxXScale">The maximum amount the gift scales on the x plane</param>
    /// <param name="minYScale">The minimum amount the gift scales on the y plane</param>
    /// <param name="maxYScale">The maximum amount the gift scales on the y plane</param>
    /// <param name="minZScale">The minimum amount the gift scales on the z plane</param>
    /// <param name="maxZScale">The maximum amount the gift scales on the z plane</param>
    public void GenerateRandomShape(float minXScale, float maxXScale, float minYScale, float maxYScale, float minZScale, float maxZScale)
    {
        // Random.Range with floats includes both ends, and the values are used in whatever order
        // they are given.
        float randomWidth = Random.Range(minXScale, maxXScale);
        float randomDepth = Random.Range(minYScale, maxYScale);
        float randomHeight = Random.Range(minZScale, maxZScale);
        // The x, y and z ranges map to the x, y and z of the container's localScale; scaling the
        // container scales the lid and the bottom together.
        giftBoxContainer.transform.localScale = new Vector3(randomWidth,randomDepth,randomHeight);
    }

    /// <summary>
    /// Resets the gift box back into it's original form
    /// </summary>
    public void Reset()
    {
        giftLid.transform.localPosition = startLidPosition;
        giftLid.transform.localRotation = startLidRotation;
        giftBox.transform.localPosition = startBottomPosition;
        giftBox.transform.localRotation = startBottomRotation;
        // Puts the animator back into its idle state as well as restoring the saved pose.
        boxAnimation.Play("GiftBoxIdle");
    }

    /// <summary>
    /// Shows the gift
    /// </summary>
    public void Show()
    {
        giftBoxContainer.SetActive(true);
    }

    /// <summary>
    /// Hides the gift
    /// </summary>
    public void Hide()
    {
        giftBoxContainer.SetActive(false);
    }
}
