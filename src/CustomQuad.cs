using UnityEngine;

/// <summary>
/// A flat quad on the ground (the best-score banner). Draw spans it between two corners, the left
/// and right ends of its near edge; its depth is the given height times the height scale.
/// </summary>
public class CustomQuad : MonoBehaviour
{
    public float widthScale = 1f;
    public float heightScale = 1f;

    /// <summary>
    /// Near left, near right, far right, far left.
    /// </summary>
    public Vector3[] corners = new Vector3[4];

    public void SetScale(float width, float height)
    {
        widthScale = width;
        heightScale = height;
    }

    public void Draw(Vector3 from, Vector3 to, float height)
    {
        Vector3 depth = Vector3.forward * (height * heightScale);
        corners[0] = from;
        corners[1] = to;
        corners[2] = to + depth;
        corners[3] = from + depth;
        transform.position = (from + to + depth) * 0.5f;
    }
}
