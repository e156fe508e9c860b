using UnityEngine;

public class LoadingCircle : MonoBehaviour
{
    private float rotateSpeed = 200;
    private RectTransform rectComponent;

    // Start is called before the first frame update
    void Start()
    {
        rectComponent = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // Frame-rate independent spin of 200 degrees per second about the z axis.
        rectComponent.Rotate (0f, 0f, rotateSpeed * Time.deltaTime);
    }


}
