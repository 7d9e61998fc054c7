// Stands in for Unity's UI event system (namespace UnityEngine.EventSystems), not rebuilt: the base
// of UI components and the pointer handler interfaces. No input is routed; a test calls the
// handlers itself.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>Where the pointer is, in screen pixels.</summary>
    public class PointerEventData
    {
        public Vector2 position;
    }

    /// <summary>The base of the UI components.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        /// <summary>True while the component is enabled on an active object.</summary>
        public virtual bool IsActive()
        {
            return enabled && gameObject != null && gameObject.activeInHierarchy;
        }

        protected virtual void OnEnable()
        {
        }
    }
}
