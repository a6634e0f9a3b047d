using System.IO;
using UnityEngine;

/// <summary>
/// Saves what the camera shows as a PNG file in the persistent data folder (the photo booth's hero portraits).
/// </summary>
public class ScreenCapture : MonoBehaviour
{
    public Camera captureCamera;

    public void PrintScreen(string fileName)
    {
        Texture2D picture = new Texture2D(captureCamera.pixelWidth, captureCamera.pixelHeight);
        picture.ReadPixels(new Rect(0, 0, captureCamera.pixelWidth, captureCamera.pixelHeight), 0, 0);
        picture.Apply();
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName + ".png"), picture.EncodeToPNG());
        Destroy(picture);
    }
}
