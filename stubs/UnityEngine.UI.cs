// Stand-in for Unity's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.Analytics): what the launcher's scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's events, event system and UI controls with plain fields: an event keeps its
    /// listeners as delegates and calls a copy of the list on Invoke, and CopyWith lets
    /// Object.Instantiate rebuild an event with listeners retargeted at the clone.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        // A copy of this event whose listeners go through map (Object.Instantiate points them at the copy's parts).
        internal UnityEventBase CopyWith(Func<Delegate, Delegate> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.listeners.AddRange(listeners.Select(map));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void Awake() { current = this; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128)
                };
            }
        }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;

        // Its lines times a line height.
        public float preferredHeight
        {
            // A fixed 20 units a line here, with no font, size or wrapping, unlike Unity's
            // measured height.
            get { return string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * 20f; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string _text = string.Empty;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        // Setting the text raises onValueChanged when it changes.
        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? string.Empty;
                if (_text == value)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : Behaviour
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // Its active children's heights and the spacing between them.
        public float preferredHeight
        {
            get
            {
                var shown = transform.children.Where(c => c.gameObject.activeSelf).Cast<RectTransform>().ToList();
                // Sums sizeDelta heights and ignores padding, where Unity's group uses each
                // child's preferred height and adds its padding.
                return shown.Sum(c => c.sizeDelta.y) + Math.Max(shown.Count - 1, 0) * spacing;
            }
        }
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth;
    }
}

namespace UnityEngine.Analytics
{
    public class DataPrivacyButton : UI.Button { }
}
