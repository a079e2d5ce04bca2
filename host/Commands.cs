// The player's input, typed: click a button, type into an input field, set a slider, pick a
// dropdown option, and show what is on the screen. An object is named by its path from a root
// object, or by the end of that path when only one object fits; "#n" picks the n-th that fits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Commands
    {
        public const string Help = "Commands: click <path>, type <path> <text>, slide <path> <value>, pick <path> <option>, show, quit";

        /// <summary>
        /// Parses one typed line and returns the text to print. Each control verb passes Use the
        /// control type it needs, an action and a reply prefix; show and unknown verbs do not go
        /// through Use.
        /// </summary>
        public static string Run(string line)
        {
            // Splitting into at most three parts keeps the spaces in the value: "type ChatInput
            // hello there" gives verb "type", path "ChatInput" and value "hello there". An empty
            // line leaves words[0] empty, which falls through to the Help text.
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            string path = words.Length > 1 ? words[1] : string.Empty;
            string value = words.Length > 2 ? words[2] : string.Empty;
            switch (words[0])
            {
                case "click": return Use<Button>(path, button => button.onClick.Invoke(), "clicked ");
                // onEndEdit is raised by hand with the new text, so listeners wired to it run as
                // if the player had left the field; in Scenes these are the tournament name,
                // description and cost handlers.
                case "type": return Use<InputField>(path, field => { field.text = value; field.onEndEdit.Invoke(field.text); }, "typed into ");
                // A value that is not a number makes float.Parse throw inside the action; Use
                // catches the exception and replies "failed".
                case "slide": return Use<Slider>(path, slider => slider.value = float.Parse(value, CultureInfo.InvariantCulture), "set ");
                case "pick": return Use<Dropdown>(path, dropdown => dropdown.value = Option(dropdown, value), "picked in ");
                case "show": return Show();
                default: return Help;
            }
        }

        static int Option(Dropdown dropdown, string option)
        {
            int index = dropdown.options.FindIndex(o => o.text == option);
            // An option's text is matched first, and the word is read as an index only when no
            // text matches. So "pick GameTime 2" selects index 2 unless some option's text is "2".
            return index >= 0 ? index : int.Parse(option);
        }

        // Does what a player's touch would do, unless the player could not reach the object.
        static string Use<T>(string path, Action<T> use, string done) where T : Selectable
        {
            // Only a '#' after the first character counts. "Seat1#2" means the second object that
            // fits "Seat1", while a path that starts with '#' is looked up as written.
            int hash = path.LastIndexOf('#');
            int pick = hash > 0 ? int.Parse(path.Substring(hash + 1)) : 0;
            List<GameObject> found = Find(hash > 0 ? path.Substring(0, hash) : path);
            // The #n pick is one-based. If n is larger than the number of matches, the list is
            // left empty and the reply is "no object"; "#0" acts as if there were no pick.
            if (pick > 0)
            {
                found = found.Count >= pick ? found.GetRange(pick - 1, 1) : new List<GameObject>();
            }
            if (found.Count != 1)
            {
                return found.Count == 0 ? "no object " + path : "more than one object fits " + path + " (add #1, #2... to pick one): " + string.Join(", ", found.ConvertAll(PathOf));
            }
            T control = found[0].GetComponent<T>();
            // The checks run in this order, and the first one that fails is reported: wrong
            // component, object or a parent inactive, component disabled, not interactable.
            string why = control == null ? "it is not a " + typeof(T).Name
                : !found[0].activeInHierarchy ? "it is hidden"
                : !control.enabled ? "it is disabled"
                : !control.interactable ? "it is not interactable" : null;
            if (why != null)
            {
                return "cannot use " + PathOf(found[0]) + ": " + why;
            }
            try
            {
                use(control);
            }
            catch (Exception e)
            {
                // As the engine does with an exception thrown in a UI event handler: logged, and the game goes on.
                Debug.LogException(e);
                return "failed: " + PathOf(found[0]) + ": " + e.Message;
            }
            return done + PathOf(found[0]);
        }

        public static List<GameObject> Find(string path)
        {
            List<GameObject> found = new List<GameObject>();
            // Inactive objects are searched too, so a hidden object is found here and then refused
            // by Use with "it is hidden".
            foreach (GameObject root in Engine.roots)
            {
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                {
                    string full = PathOf(t.gameObject);
                    // An exact full path returns at once and discards any suffix matches gathered
                    // so far. Otherwise every object whose path ends with "/" plus the text is
                    // kept; for example "Seats/Seat1" fits ".../GamePlayUIPanel/Seats/Seat1". A
                    // root's path has no "/", so only its exact name finds it.
                    if (full == path)
                    {
                        return new List<GameObject> { t.gameObject };
                    }
                    if (full.EndsWith("/" + path))
                    {
                        found.Add(t.gameObject);
                    }
                }
            }
            return found;
        }

        public static string PathOf(GameObject go)
        {
            Transform parent = go.transform.parent;
            // Builds the path by recursion from the root down, joining names with "/". Siblings
            // with equal names get equal paths, and "#n" in Use tells them apart.
            return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
        }

        // The active pages, every text, input, slider and loading bar on the screen, the buttons
        // that can't be pressed, partly filled images (the turn timers), the animations playing, and
        // what the audio sources play (with the effects played since the last show).
        public static string Show()
        {
            StringBuilder screen = new StringBuilder("== show\n");
            UIManager pages = UnityEngine.Object.FindObjectOfType<UIManager>();
            if (pages != null)
            {
                // Pages are the direct children of the UIManager object. activeSelf lists a page
                // by its own flag, even when a parent is inactive.
                foreach (Transform page in pages.transform)
                {
                    if (page.gameObject.activeSelf)
                    {
                        screen.Append("page " + page.name + "\n");
                    }
                }
            }
            foreach (GameObject root in Engine.roots)
            {
                // Without the includeInactive argument, components on inactive objects are
                // skipped, so hidden parts of the screen are not listed.
                foreach (Component c in root.GetComponentsInChildren<Component>())
                {
                    string at = PathOf(c.gameObject) + ": ";
                    // Each component matches at most the first branch that fits and prints at most
                    // one line. A button's Image is a separate component and may print its own
                    // line.
                    if (c is Text && ((Text)c).enabled)
                    {
                        screen.Append("text " + at + ((Text)c).text.Replace("\n", "\\n") + "\n");
                    }
                    else if (c is Button && (!((Button)c).enabled || !((Button)c).interactable))
                    {
                        // A disabled button is reported as disabled even when it is also not
                        // interactable.
                        screen.Append("button " + at + (((Button)c).enabled ? "not interactable" : "disabled") + "\n");
                    }
                    else if (c is Image && ((Image)c).enabled && ((Image)c).fillAmount < 1f)
                    {
                        // Under the invariant culture, "P0" prints a fill of 0.25 as "25 %".
                        screen.Append("image " + at + ((Image)c).fillAmount.ToString("P0") + " full\n");
                    }
                    else if (c is Animation && ((Animation)c).isPlaying)
                    {
                        screen.Append("animation " + at + ((Animation)c).playing + "\n");
                    }
                    else if (c is InputField)
                    {
                        screen.Append("input " + at + ((InputField)c).text + "\n");
                    }
                    else if (c is Slider)
                    {
                        screen.Append("slider " + at + ((Slider)c).value + "\n");
                    }
                    else if (c is Animator)
                    {
                        // normalizedTime is capped at 1, so a bar that has run past its end, such
                        // as 1.7, reads 100 %.
                        screen.Append("bar " + at + Math.Min(1f, ((Animator)c).GetCurrentAnimatorStateInfo(0).normalizedTime).ToString("P0") + "\n");
                    }
                    else if (c is AudioSource)
                    {
                        AudioSource source = (AudioSource)c;
                        screen.Append("audio " + at + (source.isPlaying ? "playing " + source.clip.name : "silent"));
                        if (source.oneShots.Count > 0)
                        {
                            screen.Append(", played " + string.Join(", ", source.oneShots.ConvertAll(clip => clip.name)));
                            // Clearing the list here is what limits "played" to effects since the
                            // previous show; a second show with no new effects prints none.
                            source.oneShots.Clear();
                        }
                        screen.Append("\n");
                    }
                }
            }
            return screen.Append("== end").ToString();
        }
    }
}
