/*
 * Spins the object about the world up axis while exactly one finger drags. Each frame the
 * horizontal move times rotationSpeed is applied in degrees, so 10 pixels right at speed 1 turns
 * it -10 degrees.
 */
using UnityEngine;

public class SingleFingerRotate : MonoBehaviour
{
    public int rotationSpeed = 1;
    Vector2 lastPos;

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    lastPos = touch.position;
                    break;

                case TouchPhase.Moved:
                    float deltaX = (touch.position.x - lastPos.x) * rotationSpeed;

                    transform.Rotate(Vector3.up, -deltaX, Space.World);
                    lastPos = touch.position;
                    break;
            }
        }
    }
}
