using UnityEngine;

public class AppExit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // On Android the back key arrives as Escape, so back also quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
            mixpanel.Mixpanel.Track("App Closed");
        }
    }
}
