using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        Vector3 worldPosition = Input.mousePosition;
        // With a perspective camera, z is the distance from it, so the object sits one unit in
        // front.
        worldPosition.z = 1;
        transform.position = Camera.main.ScreenToWorldPoint(worldPosition);
    }
}
