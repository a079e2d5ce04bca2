// The start's building blocks: what the Unity editor does when a scene is put together (objects,
// components, wired fields and button events). Art is blank placeholders.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        /// <summary>
        /// Creates a bare object, puts it under the parent when one is given, and sets its active
        /// state; every other helper here builds on it.
        /// </summary>
        public static GameObject Add(Transform parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // Passing false for worldPositionStays keeps the new object's local position,
                // rotation and scale at their defaults relative to the parent, instead of
                // adjusting them to hold a world pose.
                go.transform.SetParent(parent, false);
            }
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            // The component is added after SetActive, so with active false it joins an object that
            // is already inactive.
            return Add(parent, name, active).AddComponent<T>();
        }

        public static Text Label(Transform parent, string name, string text = "")
        {
            Text label = Add<Text>(parent, name);
            label.text = text;
            return label;
        }

        public static Image Picture(Transform parent, string name, bool active = true)
        {
            Image image = Add<Image>(parent, name, active);
            // Each call makes a new 1×1 sprite named after the object, so no two pictures share a
            // sprite.
            image.sprite = Blank(name);
            return image;
        }

        // A button with an image and a text child; a click calls method on target, as wired in the
        // editor.
        public static Button Click(Transform parent, string name, string label, Object target, string method, params object[] args)
        {
            Image image = Picture(parent, name);
            Button button = image.gameObject.AddComponent<Button>();
            // The text child is always named "Command"; ActionButtons in Scenes finds the raise
            // button's caption by that name.
            Label(button.transform, "Command", label);
            // With a null target the button gets no listener, and callers such as Toggle or Shop
            // add one later. The args are stored with the listener, so Click(...,
            // "ShowStatistics", true) passes true to that method on each click.
            if (target != null)
            {
                button.onClick.AddPersistentListener(target, method, args);
            }
            return button;
        }

        public static InputField Field(Transform parent, string name, string text = "")
        {
            InputField field = Add<InputField>(parent, name);
            field.text = text;
            return field;
        }

        public static Slider Range(Transform parent, string name, float min, float max, float value)
        {
            Slider slider = Add<Slider>(parent, name);
            // With wholeNumbers on, the slider holds integers only, so a set value snaps to a
            // whole step.
            slider.wholeNumbers = true;
            slider.maxValue = max;
            slider.minValue = min;
            // The value is set after the range, so it is clamped to the min and max just given.
            slider.value = value;
            return slider;
        }

        public static Dropdown Choice(Transform parent, string name)
        {
            Dropdown dropdown = Add<Dropdown>(parent, name);
            // The caption is a child Text named "Label", where the dropdown shows the chosen
            // option's text.
            dropdown.captionText = Label(dropdown.transform, "Label");
            return dropdown;
        }

        public static Sprite Blank(string name)
        {
            // The rectangle covers the whole 1×1 texture, and the pivot is its bottom-left corner.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        public static AudioClip Sound(string name, float length = 0.5f)
        {
            return new AudioClip { name = name, length = length };
        }

        public static Animation Clips(GameObject go, float length, params string[] names)
        {
            Animation animation = go.AddComponent<Animation>();
            foreach (string name in names)
            {
                // Each name gets its own clip of the same length, added in the order given;
                // SubPanel reads clips[0] and clips[1] as the first two names.
                animation.AddClip(new AnimationClip { length = length }, name);
            }
            return animation;
        }

        // Sets a field the editor shows, private [SerializeField] ones too.
        public static void Set(object target, string field, object value)
        {
            // GetField with these flags searches the target's runtime type. An unknown name makes
            // it return null, and the SetValue call on that null throws NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static void At(GameObject go, float x, float y)
        {
            // The position is local to the parent, with z fixed at 0.
            go.transform.localPosition = new Vector3(x, y, 0f);
        }
    }
}
