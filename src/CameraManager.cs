/*
 * Mirrors a RawImage camera feed horizontally and switches the camera background between two
 * Inspector-set colours. The Camera is fetched in Start, so greenBoard and blackBoard rely on
 * Start having run on an object with a Camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraManager : MonoBehaviour
{   
    public RawImage camFrame;
    private Vector3 unflipped = new Vector3(1, 1, 1);
    private Vector3 flipped = new Vector3(-1, 1, 1);
    public Color32 green;
    public Color32 black;
    
    private Camera cam;
    void Start()
    {
        cam = GetComponent<Camera>();
    }

    public void flipCam()
    {
        // The exact unflipped scale is the only value treated as unflipped, so any other scale,
        // such as (2,1,1), is set back to (1,1,1).
        if (camFrame.rectTransform.localScale == unflipped)
        {
            camFrame.rectTransform.localScale = flipped;
        }
        else
        {
            camFrame.rectTransform.localScale = unflipped;
        }

    }

    
    
    public void greenBoard()
    {
        cam.backgroundColor = green;
    }

    public void blackBoard()
    {
        cam.backgroundColor = black;
    }
    

}
