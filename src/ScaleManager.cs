/*
 * Scales modelSpawn by 1.2 or 0.8 per press and turns it 10 degrees either way about the vertical
 * axis, without any event tracking.
 */
using UnityEngine;

public class ScaleManager : MonoBehaviour
{

    public GameObject modelSpawn;

    public void ScaleUp()
    {
        modelSpawn.transform.localScale *= 1.2f;
    }
    public void ScaleDown()
    {
        modelSpawn.transform.localScale *= 0.8f;
    }
    public void rotateNow()
    {

        Vector3 rot = new Vector3(0, 10, 0);
        modelSpawn.transform.eulerAngles += rot;

    }

    public void rotateOther()
    {

        Vector3 rot = new Vector3(0, -10, 0);
        modelSpawn.transform.eulerAngles += rot;

    }
}
