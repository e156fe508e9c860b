using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the device camera in a RawImage from Start. SceneSwitcher and DevMode find it on the
/// GameObject named "CameraController"; StopCamera runs before every scene load.
/// </summary>
public class CameraController : MonoBehaviour
{
    public RawImage background;
    private WebCamTexture deviceCamera;

    void Start()
    {
        deviceCamera = new WebCamTexture();
        background.texture = deviceCamera;
        deviceCamera.Play();
    }

    public void StopCamera()
    {
        deviceCamera.Stop();
    }
}
