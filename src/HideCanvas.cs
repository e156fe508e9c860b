/*
 * Toggles a whole UI root on or off with each call.
 */
using UnityEngine;

public class HideCanvas : MonoBehaviour
{
    public GameObject allCanvas;
    
    public void HideUI()
    {
        allCanvas.SetActive(!allCanvas.activeSelf);
    }
}
