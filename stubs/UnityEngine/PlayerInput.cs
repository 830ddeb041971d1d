// Stand-in for the player's side of Unity: the mouse, the keyboard and the screen, as commands read one a line
// (click, type, toggle, aim, press, drag, pan, scroll, pinch, wait, show, quit), a frame after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class UnityPlayer
    {
        public static void Run(TextReader input, bool touch)
        {
            // Unity's Input.touchSupported and Input.mousePosition are read-only and come from the
            // device; here the run sets them, so the argument picks touch or mouse handling and
            // the pointer starts at the screen's centre.
            Input.touchSupported = touch;
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Frame();
            string line;
            while (!quit && (line = input.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                {
                    Command(words);
                }
            }
        }

        private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private static void Command(string[] w)
        {
            switch (w[0])
            {
                case "click":
                    var button = Widgets<Button>().FirstOrDefault(b => b.name == w[1])
                        ?? Widgets<Button>().LastOrDefault(b => b.GetComponent<Image>()?.sprite?.name == w[1]);
                    if (button)
                    {
                        // The handlers run even if the button is not interactable, unlike a click
                        // through Unity's event system, which a non-interactable button ignores.
                        button.onClick.Invoke();
                    }
                    else
                    {
                        Debug.Log("Pas de bouton " + w[1]);
                    }
                    Frame();
                    break;
                case "type":
                    var text = string.Join(" ", w.Skip(2));
                    var field = Widgets<InputField>().FirstOrDefault(f => f.name == w[1]);
                    var label = Widgets<Text>().FirstOrDefault(t => t.name == w[1]);
                    if (field)
                    {
                        field.text = text;
                    }
                    else if (label)
                    {
                        label.text = text;
                    }
                    Frame();
                    break;
                case "toggle":
                    var toggle = Widgets<Toggle>().FirstOrDefault(t => t.name == w[1]);
                    if (toggle)
                    {
                        toggle.isOn = !toggle.isOn;
                    }
                    Frame();
                    break;
                case "aim":
                    var camera = Widgets<Camera>().First();
                    var screen = camera.WorldToScreenPoint(new Vector3(F(w[1]), F(w[2]), F(w[3])));
                    Input.mousePosition = new Vector3(screen.x, screen.y, 0);
                    Frame();
                    break;
                case "press":
                    Input.down[0] = Input.held[0] = true;
                    Frame();
                    Input.held[0] = false;
                    break;
                case "drag" when Input.touchSupported:
                    Input.touches.Add(new Touch { position = Input.mousePosition, deltaPosition = new Vector2(F(w[1]), F(w[2])), phase = TouchPhase.Moved });
                    Frame();
                    break;
                case "drag":
                    Input.held[0] = true;
                    Move(F(w[1]), F(w[2]));
                    Frame();
                    Input.held[0] = false;
                    break;
                case "pan":
                    Input.held[0] = Input.held[1] = true;
                    Frame();
                    Move(F(w[1]), F(w[2]));
                    Frame();
                    Input.held[0] = Input.held[1] = false;
                    break;
                case "scroll":
                    Input.axes["Mouse ScrollWheel"] = F(w[1]);
                    Frame();
                    break;
                case "pinch":
                    Pinch(0, 0, 0);
                    Pinch(F(w[1]), F(w[2]), F(w[3]));
                    break;
                case "wait":
                    for (int i = 0; i < F(w[1]) / FrameTime - 0.5f; i++)
                    {
                        Frame();
                    }
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    quit = true;
                    break;
                default:
                    Debug.Log("Commande inconnue : " + w[0]);
                    break;
            }
        }

        internal static T[] Widgets<T>() where T : Component =>
            objects.Where(o => o.Live).SelectMany(o => o.GetComponents<T>()).Where(c => !(c is Behaviour b) || b.enabled).ToArray();

        private static void Move(float dx, float dy)
        {
            Input.mousePosition += new Vector3(dx, dy, 0);
            Input.axes["Mouse X"] = dx * 0.1f;
            Input.axes["Mouse Y"] = dy * 0.1f;
        }

        // Two fingers about the pointer, spread by d and moved by (dx, dy).
        private static void Pinch(float d, float dx, float dy)
        {
            var middle = new Vector2(Input.mousePosition.x + dx, Input.mousePosition.y + dy);
            var half = new Vector2(50 + d / 2, 0);
            Input.touches.Add(new Touch { fingerId = 0, position = middle - half, phase = TouchPhase.Moved });
            Input.touches.Add(new Touch { fingerId = 1, position = middle + half, phase = TouchPhase.Moved });
            Frame();
        }

        private static void Show()
        {
            foreach (var c in Widgets<Collider>().Where(c => c.enabled))
            {
                var (min, max) = Physics.Bounds(c);
                var rb = c.attachedRigidbody;
                bool frozen = rb && (rb.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition;
                Debug.Log(c.tag + " " + c.name + " " + c.transform.position + " bounds " + min + " " + max + (frozen ? " frozen" : ""));
            }
            foreach (var camera in Widgets<Camera>())
            {
                Debug.Log("Camera " + camera.transform.position + " looking " + camera.transform.forward);
            }
            foreach (var t in Widgets<Text>())
            {
                Debug.Log("Text " + t.name + ": " + t.text);
            }
        }
    }
}
