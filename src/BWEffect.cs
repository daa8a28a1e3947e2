/*
 * Camera image effect that renders through the Hidden/BWDiffuse shader, passing intensity as its
 * blend value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BWEffect : MonoBehaviour
{
    public float intensity;
    private Material material;
    private void Awake() {
        material = new Material(Shader.Find("Hidden/BWDiffuse"));
    }

    // Called by camera to apply image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        // Exactly zero skips the material, and the frame is copied across unchanged.
        if (intensity == 0) {
            Graphics.Blit(source , destination);
            return;
        }
        material.SetFloat("_bwBlend", intensity);
        Graphics.Blit(source, destination, material);
    }
}
