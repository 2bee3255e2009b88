/*
 * Turns pointer down and up on a GameObject into C# events that carry the object's transform with
 * the event data, so one handler can serve many objects. Get returns the listener already on the
 * object or adds one, so going through Get keeps at most one listener per object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Base
{
    /// <summary>
    /// Raises pointer down/up of its object as events carrying the object's transform.
    /// </summary>
    public class ObjectEventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public event Action<Transform, PointerEventData> PointerDownEvent;
        public event Action<Transform, PointerEventData> PointerUpEvent;

        public static ObjectEventListener Get(GameObject go)
        {
            ObjectEventListener listener = go.GetComponent<ObjectEventListener>();
            if (listener == null)
            {
                listener = go.AddComponent<ObjectEventListener>();
            }

            return listener;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // With no subscribers the pointer event is dropped.
            if (PointerDownEvent != null)
            {
                PointerDownEvent(transform, eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (PointerUpEvent != null)
            {
                PointerUpEvent(transform, eventData);
            }
        }
    }
}
