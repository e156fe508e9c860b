/*
 * Keeps at most one spawned model and changes its scale and yaw in fixed steps. A new model
 * replaces the previous one at the previous one's position; the first is placed at (0, 0, 4).
 */
using UnityEngine;

public class ModelSpawn : MonoBehaviour
{   
    public GameObject placableObject;
    private GameObject spawnedObject;
    Vector3 spawnPosition = new Vector3(0,0,4f);

    public void SpawnObject(GameObject spawnableObject)
    {
        // Taking over the old position means a replacement appears exactly where the previous
        // model stood.
        if(spawnedObject != null)
        {
            spawnPosition = spawnedObject.transform.position;
            Destroy(spawnedObject);
        }
        placableObject = spawnableObject;
        spawnedObject = Instantiate(placableObject, spawnPosition, Quaternion.identity);
    }
    public void destroySpawns()
    {
        Destroy(spawnedObject);
    }

    public void ScaleUp()
    {
        // The steps do not cancel out: scaling up then down leaves 1.2 × 0.8 = 0.96 of the start
        // size.
        spawnedObject.transform.localScale *= 1.2f;
    }
    public void ScaleDown()
    {
        spawnedObject.transform.localScale *= 0.8f;
    }
    public void rotateNow()
    {

        Vector3 rot = new Vector3(0, 10, 0);
        spawnedObject.transform.eulerAngles += rot;

    }

    public void rotateOther()
    {

        Vector3 rot = new Vector3(0, -10, 0);
        spawnedObject.transform.eulerAngles += rot;

    }

}
