// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces and their event data.
namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    /// <summary>
    /// Unity's PointerEventData also has delta, button, clickCount and raycast data; this stub
    /// keeps only three members.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public int pointerId;
        public GameObject pointerPress;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
