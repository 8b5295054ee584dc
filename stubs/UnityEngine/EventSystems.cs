// Stand-in for the Unity engine (UnityEngine.EventSystems): the UI behaviour base, pointer data and
// the drag handler interface. This is a stand-in written for the plain .NET build; no pointer events are raised.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of every UI component; Awake is there for subclasses to extend.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class PointerEventData
    {
        /// <summary>How far the pointer moved since the last event, in screen pixels.</summary>
        public Vector2 delta;
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
