/*
 * At start, takes the FlexibleGridLayout on the same object and sets it to four columns.
 */
using UnityEngine;
using UnityEngine.UI;


public class ResponsiveGrid : MonoBehaviour
{
    public FlexibleGridLayout gridScript;
  
    void Start()
    {
        gridScript = GetComponent<FlexibleGridLayout>();
        gridScript.columns = 4;

    }

    void Update()
    {
        

    }
}
