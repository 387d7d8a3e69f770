// Stand-in for the Unity engine (not Unity's code): EventSystems handler interfaces and pointer event data.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour { }

    /// The host fills it in and calls the handlers, as the EventSystem would.
    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) { }

        public InputButton button;
        public int clickCount;
        public Vector2 position;
        public GameObject pointerDrag;
    }
}
