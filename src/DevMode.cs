/*
 * Opens a developer panel. When the typed password equals a fixed string, it asks DownloadManager
 * to switch to the development catalogue, which reloads the scene. Start looks up an object named
 * CameraController and expects it to have that component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;

public class DevMode : MonoBehaviour
{
        
    public GameObject devPanel;
    public TMP_InputField devPassword;
    private GameObject cameraControllerObject;
    private CameraController cameraController;

    public DownloadManager downloadManager;

    // Start is called before the first frame update
    void Start()
    {      
        cameraControllerObject = GameObject.Find("CameraController");
        cameraController = cameraControllerObject.GetComponent<CameraController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void devPanelOpen()
    {
        devPanel.SetActive(true);
    }
    public void devButtonClick()
    {
        // Any other input does nothing and shows no message.
        if(devPassword.text == "DEV_MODE_PASSWORD")
        {
            downloadManager.SetDev();
            
        }
    }

   
}
