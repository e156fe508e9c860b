// Stand-in for Unity's UI packages (UnityEngine.UI, TMPro, UnityEngine.EventSystems): the
// components the scripts read and write, a grid layout pass, and a hit test over screen rects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Its RectTransform's position is its centre on the screen, in pixels.</summary>
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;

        internal bool Contains(Vector2 point)
        {
            RectTransform rect = rectTransform;
            return Math.Abs(point.x - rect.position.x) * 2 <= rect.sizeDelta.x && Math.Abs(point.y - rect.position.y) * 2 <= rect.sizeDelta.y
                && rect.sizeDelta.x > 0 && rect.sizeDelta.y > 0;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public class ButtonClickedEvent : UnityEvent { }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    /// <summary>The frame runs the four layout calls of each active group, horizontal first.</summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
        protected List<RectTransform> rectChildren = new List<RectTransform>();
        public RectTransform rectTransform => (RectTransform)transform;

        public virtual void CalculateLayoutInputHorizontal() =>
            rectChildren = transform.children.Where(child => child.gameObject.activeSelf).OfType<RectTransform>().ToList();

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        /// <summary>Places a child from the parent's top left edge: axis 0 is x, 1 is y (downwards).</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (axis == 0) { rect.anchoredPosition.x = pos + size / 2; rect.sizeDelta.x = size; }
            else { rect.anchoredPosition.y = -(pos + size / 2); rect.sizeDelta.y = size; }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();

        /// <summary>Whether the pointer is over an active graphic.</summary>
        public bool IsPointerOverGameObject()
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) =>
            raycastResults.AddRange(Engine.Find<UI.Graphic>().Where(g => g.Contains(eventData.position)).Select(g => new RaycastResult { gameObject = g.gameObject }));
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
