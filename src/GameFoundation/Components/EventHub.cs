/*
 * Relays one event system call to every configured listener object, where ExecuteEvents.Execute
 * runs the functor on any component implementing T.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameFoundation.Components
{
    public class EventHub : MonoBehaviour
    {
        [SerializeField] private GameObject[] _listeners;

        public void Execute<T>(BaseEventData eventData, ExecuteEvents.EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            foreach (var listener in _listeners)
            {
                // Each listener is handled on its own, so a listener without a T handler does not
                // stop the later ones.
                ExecuteEvents.Execute(listener, eventData, functor);
            }
        }
    }
}
