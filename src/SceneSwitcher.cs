/*
 * Switches scenes, opens external pages and sets screen orientation from UI buttons. Every scene
 * load first stops the camera through the CameraController found in Start. The three non-AR scene
 * loads also force portrait before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using NativeGalleryNamespace;


public class SceneSwitcher : MonoBehaviour
{
    GameObject cameraControllerObject;
    CameraController cameraController;

    void Start()
    {
        
        // Requires an active object named "CameraController" at Start; without one, Find returns
        // null and the GetComponent call on the next line fails.
        cameraControllerObject = GameObject.Find("CameraController");
        cameraController = cameraControllerObject.GetComponent<CameraController>();
    }

    public void customImgScene()
    {
        cameraController.StopCamera();
        // Unlike the other scene loads, this one leaves the screen orientation unchanged.
        SceneManager.LoadScene("CustomImageWindows");
    }

    public void homeScene()
    {
        cameraController.StopCamera();

        Screen.orientation = ScreenOrientation.Portrait;

        SceneManager.LoadScene("NonARScene");

    }

    public void devMode()
    {
        cameraController.StopCamera();

        Screen.orientation = ScreenOrientation.Portrait;

        SceneManager.LoadScene("NonARSceneDev");

    }

    public void terms()
    {
        Application.OpenURL("https://terms.example/");
    }

    public void buylicense()
    {
        Application.OpenURL("https://forms.example/buy-license");
    }

    public void demoScene()
    {
        cameraController.StopCamera();

        Screen.orientation = ScreenOrientation.Portrait;

        SceneManager.LoadScene("NonARSceneDemo");

    }

    /// <summary>
    /// Auto-rotation kept to the two landscape sides.
    /// </summary>
    public void landscapeMode()
    {
        Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.AutoRotation;

    }
    public void portraitMode()
    {
        // A fixed portrait setting also stops auto-rotation until landscapeMode turns it on again.
        Screen.orientation = ScreenOrientation.Portrait;
    }

}
