// Stand-in for UnityEngine.EventSystems: the UI base behaviour, the pointer/drag handler
// interfaces and the pointer event data passed to them (nothing reads a real pointer).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
    }

    public interface IPointerDownHandler { }
    public interface IPointerUpHandler { }
    public interface IPointerClickHandler { }
    public interface IBeginDragHandler { }
    public interface IDragHandler { }
    public interface IEndDragHandler { }
}
