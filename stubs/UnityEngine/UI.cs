// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems): the components hold what a
// player would see, and pointer events reach handlers through the host. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public sealed class Image : Graphic
    {
        float fill = 1;
        public Sprite sprite;
        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public sealed class Text : Graphic
    {
        public string text = "";
    }

    public sealed class InputField : Behaviour
    {
        public string text = "";
    }

    public sealed class Button : Behaviour
    {
        public bool interactable = true;
    }

    public sealed class Mask : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public sealed class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>For screen-space UI: the screen point in the rectangle's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the result is always true in this stub; Unity
            // casts a ray from the camera onto the rectangle's plane and returns false when it
            // misses.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
