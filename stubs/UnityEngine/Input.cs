// Stand-in for Unity's Input: a state that the player (UnityPlayer) sets from the mouse, the wheel and the touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Moved,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly bool[] held = new bool[3];
        internal static readonly bool[] down = new bool[3];
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool touchSupported { get; internal set; }
        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetMouseButton(int button) => held[button];

        public static bool GetMouseButtonDown(int button) => down[button];

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;

        // What lasts one frame only: the presses, the axes' motion and the touches.
        internal static void EndFrame()
        {
            down[0] = down[1] = down[2] = false;
            axes.Clear();
            touches.Clear();
        }
    }
}
