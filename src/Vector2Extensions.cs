using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public static class Vector2Extensions
{
    /// <summary>
    /// Returns true whenever the pointer is already over UI. Otherwise it returns true only if a UI
    /// raycast at pos hits something.
    /// </summary>
    public static bool IsPointOverUIObject(this Vector2 pos)
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            return true;
        }


        UnityEngine.EventSystems.PointerEventData eventPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventPosition.position = new Vector2(pos.x, pos.y);

        List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();

        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventPosition, results);

        return results.Count > 0;
    }
}
