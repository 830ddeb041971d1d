// Stand-in for Unity's player: the frame loop (Start, FixedUpdate, the wind and the physics step, Update, coroutines,
// then the end-of-frame destroys), 60 frames a second of game time, and the statics that the player keeps (Time,
// Application, Debug, RenderSettings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class UnityPlayer
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool quit;

        public const float FrameTime = 1f / 60f;

        // A prefab: an asset out of the scene, that only Instantiate brings in.
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.asset = true;
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        // A message is the most derived class's method of that name, private ones too.
        internal static void Send(MonoBehaviour target, string name, object argument = null)
        {
            var key = (target.GetType(), name);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (argument == null ? 0 : 1));
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, argument == null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // A message to each enabled behaviour on an active object, checked again before each call: one may change another.
        private static void SendAll(string message, bool started)
        {
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToArray())
            {
                if (b.started == started && b && b.enabled && b.gameObject.Live)
                {
                    b.started = true;
                    Send(b, message);
                }
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            // Each frame counts as exactly a sixtieth of a second scaled by timeScale, where Unity
            // measures the real time elapsed.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            SendAll("Start", false);
            for (int steps = 0; Time.fixedDeltaTime > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.time && steps < 20; steps++)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                var frameDelta = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendAll("FixedUpdate", true);
                WindZone.Blow();
                Physics.Step();
                Time.deltaTime = frameDelta;
                foreach (var c in coroutines)
                {
                    c.waitsFixed = false;
                }
                RunCoroutines();
            }
            SendAll("Update", true);
            RunCoroutines();
            foreach (var o in toDestroy.ToArray())
            {
                if (o)
                {
                    o.DestroyNow();
                }
            }
            toDestroy.Clear();
            Input.EndFrame();
        }

        private static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!c.owner)
                {
                    c.done = true;
                }
                else if (c.Ready)
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        // A fresh scene: every object gone, time and input back to their start.
        public static void Reset()
        {
            foreach (var o in objects.ToArray())
            {
                o.DestroyNow();
            }
            foreach (var s in scriptables)
            {
                s.DestroyNow();
            }
            objects.Clear();
            behaviours.Clear();
            scriptables.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            quit = false;
            Time.time = Time.fixedTime = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Physics.Reset();
            Input.EndFrame();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        WebGLPlayer,
    }

    public static class Application
    {
        /// <summary>
        /// Settable here, read-only in Unity.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Beams_Data");
        /// <summary>
        /// Always LinuxPlayer here; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        /// <summary>
        /// Only sets a flag, where Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => UnityPlayer.quit = true;
    }

    public static class Debug
    {
        public static TextWriter output = Console.Out;

        public static void Log(object message) => output.WriteLine(message);

        /// <summary>
        /// Writes to the same output as Log with no error level, unlike Unity.
        /// </summary>
        public static void LogError(object message) => output.WriteLine(message);

        /// <summary>
        /// Writes only the type name and message, without the stack trace Unity logs.
        /// </summary>
        public static void LogException(Exception e) => output.WriteLine(e.GetType().Name + ": " + e.Message);

        /// <summary>
        /// Draws nothing, where Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class RenderSettings
    {
        public static float fogDensity { get; set; } = 0.01f;
        public static Material skybox { get; set; }
    }
}
