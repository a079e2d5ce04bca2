// Stand-in for the Unity engine's UI and events (UnityEngine.UI, UnityEngine.Events): Text, Image,
// Button, Slider, InputField, Dropdown, ScrollRect, LayoutUtility and UnityEvent, with only the
// members the game's scripts call. Nothing is drawn. A persistent listener is what the scene
// wires in the editor (a target object, a method name and its arguments); the start adds them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        sealed class PersistentCall
        {
            public Object target;
            public string method;
            public object[] arguments;
        }

        readonly List<PersistentCall> calls = new List<PersistentCall>();

        // Stand-in only: the wiring the editor keeps in the scene.
        public void AddPersistentListener(Object target, string method, params object[] arguments)
        {
            calls.Add(new PersistentCall { target = target, method = method, arguments = arguments });
        }

        internal UnityEventBase Copy(Func<object, object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (PersistentCall call in calls)
            {
                copy.calls.Add(new PersistentCall { target = (Object)map(call.target), method = call.method, arguments = Array.ConvertAll(call.arguments, a => map(a)) });
            }
            return copy;
        }

        // A call with no arguments of its own gets the event's argument when its method takes one.
        protected void InvokePersistent(object[] eventArguments)
        {
            foreach (PersistentCall call in calls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                object[] args = call.arguments.Length == 0 ? eventArguments : call.arguments;
                MethodInfo method = Array.Find(call.target.GetType().GetMethods(), m => m.Name == call.method && m.GetParameters().Length == args.Length)
                    ?? Array.Find(call.target.GetType().GetMethods(), m => m.Name == call.method && Array.TrueForAll(m.GetParameters(), p => p.IsOptional));
                if (method.GetParameters().Length != args.Length)
                {
                    args = Array.ConvertAll(method.GetParameters(), p => p.DefaultValue);
                }
                try
                {
                    method.Invoke(call.target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        /// <summary>
        /// This stub has no pointer handling and never checks interactable. In Unity, a button that
        /// is not interactable ignores clicks.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        public bool wholeNumbers;
        float min;
        float max = 1f;
        float current;

        public float minValue
        {
            get { return min; }
            set { min = value; Set(current); }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; Set(current); }
        }

        public float value
        {
            get { return current; }
            set { Set(value); }
        }

        // The value stays within min and max; listeners hear of every change.
        void Set(float input)
        {
            float v = input < min ? min : input > max ? max : input;
            if (wholeNumbers)
            {
                v = (float)Math.Round(v);
            }
            if (v != current)
            {
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        string current = string.Empty;

        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? string.Empty;
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int current;

        // A new value shows its option's text in the caption, then listeners hear of it.
        public int value
        {
            get { return current; }
            set
            {
                if (value == current || options.Count == 0)
                {
                    return;
                }
                current = Math.Max(0, Math.Min(value, options.Count - 1));
                captionText.text = options[current].text;
                onValueChanged.Invoke(current);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
            captionText.text = string.Empty;
        }
    }

    public class ScrollRect : Behaviour
    {
        /// <summary>
        /// Does nothing here, whereas in Unity it sets the scroll velocity to zero so ongoing
        /// movement stops.
        /// </summary>
        public void StopMovement()
        {
        }
    }

    public static class LayoutUtility
    {
        // Nothing is laid out: a text is as high as its lines.
        public static float GetPreferredHeight(RectTransform rect)
        {
            Text text = rect.GetComponent<Text>();
            return text == null ? 0f : text.text.Split('\n').Length * text.fontSize;
        }
    }
}
