// Stand-in for UnityEngine.EventSystems (engine not on this machine): the current event system and pointer events,
// which the host delivers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // As in Unity, current is the first enabled event system; a disabled one is no longer current.
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            EngineHost.ResetHooks += systems.Clear;
        }

        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        void OnEnable()
        {
            systems.Add(this);
        }

        void OnDisable()
        {
            systems.Remove(this);
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
