/*
 * Each public method writes one line to the Unity console and tracks one Mixpanel event with a
 * fixed name. No state is kept between calls, so the methods can be called in any order and any
 * number of times.
 */
using UnityEngine;
using mixpanel;
public class Analytics : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The console text and the event name are the same string here, so console output can be
    /// matched to Mixpanel events by name.
    /// </summary>
    public void RecordStart()
    {
        Debug.Log("Recording Started");

        mixpanel.Mixpanel.Track("Recording Started");
    }

    public void RecordStop()
    {
        Debug.Log("Recording Stopped");

        mixpanel.Mixpanel.Track("Recording Stopped");

    }

    /// <summary>
    /// Here the console text differs from the tracked event name, so searching the console for
    /// "Annotation Started" will not find these lines.
    /// </summary>
    public void AnnotationStart()
    {
        Debug.Log("AnnotationStart");
        mixpanel.Mixpanel.Track("Annotation Started");

    }

    public void AnnotationStop()
    {
        Debug.Log("AnnotationStop");
        mixpanel.Mixpanel.Track("Annotation Stopped");

    }

    public void CustomContent()
    {
        Debug.Log("Custom Content");
        mixpanel.Mixpanel.Track("Custom Content");
    }

    public void CameraFlip()
    {
        Debug.Log("Camera Flipped");
        mixpanel.Mixpanel.Track("Camera Flipped");
    }


    /// <summary>
    /// Both the log line and the event name carry a "Custom" prefix, which groups the zoom and
    /// rotate events together in Mixpanel.
    /// </summary>
    public void ZoomIn()
    {
        Debug.Log("Custom ZoomIn");
        mixpanel.Mixpanel.Track("Custom ZoomIn");
    }

    public void ZoomOut()
    {
        Debug.Log("Custom ZoomOut");
        mixpanel.Mixpanel.Track("Custom ZoomOut");
    }

    public void Rotate()
    {
        Debug.Log("Custom Rotate");
        mixpanel.Mixpanel.Track("Custom Rotate");
    }

}
