// Stand-in for Unity's rendering side: the camera's projections (a 1280 x 720 screen), and renderers, meshes,
// materials, sprites, wind zones and particle systems that hold the values given to them and draw nothing; the wind
// zones push the particles of world-space systems, as Unity's particle external forces do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;

        private float Tan => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // The camera looks down its +z axis; the screen's origin is its bottom left corner.
        private Vector3 ViewDirection(Vector3 screen) => new Vector3(
            (screen.x - Screen.width / 2f) / (Screen.height / 2f) * Tan, (screen.y - Screen.height / 2f) / (Screen.height / 2f) * Tan, 1);

        public Ray ScreenPointToRay(Vector3 screen)
        {
            var origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane));
            return new Ray(origin, transform.rotation * ViewDirection(screen));
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen) => transform.position + transform.rotation * (ViewDirection(screen) * screen.z);

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var view = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(view.x / (view.z * Tan) * (Screen.height / 2f) + Screen.width / 2f,
                view.y / (view.z * Tan) * (Screen.height / 2f) + Screen.height / 2f, view.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed here; Unity's Screen.width and Screen.height give the real window or display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        private readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();

        /// <summary>
        /// Unity's Material(string) takes shader source; here the string only becomes the
        /// material's name.
        /// </summary>
        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source ? source.name : "Default-Material";
            color = source ? source.color : Color.white;
        }

        public void SetTextureScale(string property, Vector2 scale) => textureScales[property] = scale;
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These are the mesh's own arrays, so editing an array read from vertices or triangles
        /// changes the mesh, whereas Unity's properties hand out and take copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            // This gives back the shared mesh itself, so edits reach every filter that shares it;
            // Unity's mesh property first replaces a shared mesh with a copy owned by this filter.
            get => sharedMesh ? sharedMesh : sharedMesh = new Mesh();
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized]
        private bool instanced;

        // Unity's material: this renderer's own copy of its shared material.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    instanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                instanced = false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class WindZone : Component
    {
        public float windMain;

        // At each physics step, each active zone pushes the particles of the active systems simulated in world space.
        internal static void Blow()
        {
            var systems = UnityPlayer.Widgets<ParticleSystem>().Where(p => p.simulationSpace == ParticleSystemSimulationSpace.World).ToArray();
            foreach (var zone in UnityPlayer.Widgets<WindZone>())
            {
                var push = zone.transform.forward * zone.windMain * Time.fixedDeltaTime;
                foreach (var system in systems)
                {
                    system.Push(push);
                }
            }
        }
    }

    public enum ParticleSystemSimulationSpace
    {
        Local,
        World,
    }

    public class ParticleSystem : Component
    {
        [NonSerialized]
        private readonly List<Particle> live = new List<Particle>();

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public float startLifetime = 5;
        public float startSpeed = 5;
        public ParticleSystemSimulationSpace simulationSpace;
        public int maxParticles = 1000;
        public float rateOverTime = 10;

        public void Play() => isPlaying = true;

        public void Emit(int count)
        {
            for (int i = 0; i < count && live.Count < maxParticles; i++)
            {
                // Each particle starts at rest at the system's position, whereas Unity's Emit
                // gives it startSpeed along the shape and a lifetime of startLifetime.
                live.Add(new Particle { position = transform.position, velocity = Vector3.zero });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, live.Count);
            live.CopyTo(0, particles, 0, n);
            return n;
        }

        internal void Push(Vector3 push)
        {
            for (int i = 0; i < live.Count; i++)
            {
                var particle = live[i];
                particle.velocity += push;
                live[i] = particle;
            }
        }

        public void SetParticles(Particle[] particles, int size)
        {
            live.Clear();
            live.AddRange(new ArraySegment<Particle>(particles, 0, size));
        }

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
            public float startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => system.simulationSpace; set => system.simulationSpace = value; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }
    }
}
