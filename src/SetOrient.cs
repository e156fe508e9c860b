/*
 * Button targets that lock the screen to landscape-left or to portrait.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetOrient : MonoBehaviour
{
    public void ShiftLandscape()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    public void ShiftPortrait()
    {
        Screen.orientation = ScreenOrientation.Portrait;
    }
}
