/*
 * Moves, scales and rotates the model held in spawnedObject in fixed steps, sends each scale and
 * rotate action to Mixpanel, and switches the landscape orientation mode. Height changes are not
 * sent to Mixpanel.
 */
using UnityEngine;
using mixpanel;

public class NonARPlacement : MonoBehaviour
{
    public GameObject spawnedObject;
    public bool landscapeShift = false;

    public void HeightUp()
    {
            Vector3 pos=spawnedObject.transform.position;
            // Each press moves the model 0.1 world units along y.
            pos.y += 0.1f;
            spawnedObject.transform.position = pos;
    }
    public void HeightDown()
    {
            Vector3 pos = spawnedObject.transform.position;
            pos.y -= 0.1f;
            spawnedObject.transform.position = pos;
    }

    public void ScaleUp()
    {
        spawnedObject.transform.localScale *= 1.2f;

        // Register sets the "Interaction" property before Track, so the "Model Interacted" event
        // carries the name of the action.
        Mixpanel.Register("Interaction", "Scale Up");
        Mixpanel.Track("Model Interacted");
    }
    public void ScaleDown()
    {
        spawnedObject.transform.localScale *= 0.8f;

        Mixpanel.Register("Interaction", "Scale Down");
        Mixpanel.Track("Model Interacted");
    }
    public void rotateNow()
    {

        Vector3 rot = new Vector3(0, 10, 0);
        spawnedObject.transform.eulerAngles += rot;
        Mixpanel.Register("Interaction", "Rotate Clockwise");
        Mixpanel.Track("Model Interacted");
    }

    public void rotateOther()
    {

        Vector3 rot = new Vector3(0, -10, 0);
        spawnedObject.transform.eulerAngles += rot;
        Mixpanel.Register("Interaction", "Rotate Anticlockwise");
        Mixpanel.Track("Model Interacted");
    }

    public void rotateUp()
    {

        // Tilts about the x axis by 10 degrees per press; rotateDown uses the opposite step.
        Vector3 rot = new Vector3(10, 0, 0);
        spawnedObject.transform.eulerAngles += rot;
        Mixpanel.Register("Interaction", "Rotate Up");
        Mixpanel.Track("Model Interacted");
    }

    public void rotateDown()
    {

        Vector3 rot = new Vector3(-10, 0, 0);
        spawnedObject.transform.eulerAngles += rot;
        Mixpanel.Register("Interaction", "Rotate Down");
        Mixpanel.Track("Model Interacted");
    }

    public void LandscapeToggle()
    {
        // Toggles between fixed LandscapeLeft and auto-rotation between the two landscape sides.
        landscapeShift = !landscapeShift;
        if (landscapeShift)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
        {
            // Turning off both portrait auto-rotations before choosing AutoRotation limits turning
            // to the two landscape sides.
            Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.AutoRotation;
            }
    }
}
