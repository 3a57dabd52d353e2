// Stand-in for the Unity engine: the UI components and UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }

        /// <summary>A copy whose listeners on a cloned component call the clone.</summary>
        internal UnityEvent Remapped(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (UnityAction call in listeners)
                copy.AddListener(call.Target is Object t && map.TryGetValue(t, out Object c)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, call.Method) : call);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite disabledSprite, highlightedSprite, pressedSprite;
    }

    /// <summary>
    /// Setting interactable swaps no sprite or tint here, unlike Unity, which refreshes the
    /// transition.
    /// </summary>
    public class Selectable : Behaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
        public SpriteState spriteState;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text;
    }
}
