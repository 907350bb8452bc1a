// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// texts, images, buttons, scroll views and input fields, as far as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>The same listeners, those of objects in a copied tree pointing at their copies.</summary>
        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate d in listeners)
                copy.listeners.Add(d.Target is Object o && map.ContainsKey(o) ? Delegate.CreateDelegate(d.GetType(), map[o], d.Method) : d);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition = new Vector2(0, 1);
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>Focus only moves the on-screen keyboard, which the start does not have.</summary>
        public void Select() { }
    }
}
