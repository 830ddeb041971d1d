// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events), the EventSystem and SceneManagement:
// widgets that hold their values, buttons whose onClick the player's clicks invoke.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // The listeners wired in the scene (persistent) stay; RemoveAllListeners removes those added from code.
    [Serializable]
    public class UnityEvent
    {
        [SerializeField]
        internal List<UnityAction> persistent = new List<UnityAction>();
        [NonSerialized]
        private readonly List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => runtime.Add(call);

        public void RemoveAllListeners() => runtime.Clear();

        public void Invoke()
        {
            foreach (var call in persistent.ToArray())
            {
                call();
            }
            foreach (var call in runtime.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) =>
            unityEvent.persistent.Add(call);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        // Set by the player when the pointer is over a widget.
        public static bool pointerOverWidget;

        private void Awake()
        {
            current = this;
        }

        /// <summary>
        /// Reads a flag, where Unity raycasts the pointer against the UI.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOverWidget;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public Text textComponent;

        /// <summary>
        /// Text lives only in textComponent here: without one it reads empty and drops writes,
        /// while Unity's InputField keeps its own string.
        /// </summary>
        public string text
        {
            get => textComponent ? textComponent.text : "";
            set
            {
                if (textComponent)
                {
                    textComponent.text = value;
                }
            }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field: setting it fires no onValueChanged, unlike Unity's Toggle.
        /// </summary>
        public bool isOn;
    }

    public class Slider : Selectable
    {
    }
}
