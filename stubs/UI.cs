// Stand-in for Unity's UI (UnityEngine.UI.dll): events, Text, Image, Slider, Button, and the event
// system's drag and pointer parts. Nothing is drawn; the host's event system calls OnDrag,
// OnPointerDown and OnPointerUp, and Button.onClick.Invoke for a click.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;

    public class PointerEventData
    {
        public Vector2 delta;
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    // The pointer-down and pointer-up entries that a scene wires on an object.
    public class EventTrigger : Behaviour
    {
        public UnityEvent PointerDown = new UnityEvent();
        public UnityEvent PointerUp = new UnityEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
            PointerDown.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PointerUp.Invoke();
        }
    }
}
