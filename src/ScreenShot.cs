using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Captures the screen into a sprite shown on a UI Image, and saves sprites as PNG files under
/// Application.persistentDataPath.
/// </summary>
public class ScreenShot : MonoBehaviour
{
    public static ScreenShot Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Reads the current frame into a new texture and returns a new Image showing it.
    /// </summary>
    public Image TakePhoto()
    {
        int width = UnityEngine.Screen.width;
        int height = UnityEngine.Screen.height;
        Texture2D texture = new Texture2D(width, height);
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        texture.Apply();
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));

        GameObject go = new GameObject("Screenshot");
        go.AddComponent<RectTransform>();
        Image photo = go.AddComponent<Image>();
        photo.sprite = sprite;
        return photo;
    }

    /// <summary>
    /// A full path under Application.persistentDataPath; the share sheet is given this path.
    /// </summary>
    public string ScreenShotName()
    {
        return Path.Combine(Application.persistentDataPath, "screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
    }

    /// <summary>
    /// name is taken relative to Application.persistentDataPath (a full path is kept as it is).
    /// </summary>
    public void SaveSpriteToDisk(Sprite sprite, string name)
    {
        string path = Path.Combine(Application.persistentDataPath, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, sprite.texture.EncodeToPNG());
    }
}
