// Stand-in for the Unity components, assets, physics, navigation and scene loading that this game
// uses. Colliders are boxes that do not turn; there is no renderer, audio device or nav mesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour { public int cullingMask = -1; }

    public class Light : Behaviour { }

    public class Animator : Behaviour
    {
        public string lastTrigger;
        public void SetTrigger(string name) => lastTrigger = name;
    }

    public class AudioClip : Object { }

    // Plays until stopped.
    public class AudioSource : Behaviour
    {
        public bool isPlaying, loop;
        public AudioClip clip;
        /// <summary>
        /// PlayOneShot here replaces clip and sets isPlaying. Unity's leaves clip as it was.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { clip = oneShot; isPlaying = true; }
        public void Stop() => isPlaying = false;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string property, float value) => floats[property] = value;
        public override string ToString() => name + " {" + string.Join(", ", floats.Select(f => f.Key + "=" + f.Value)) + "}";
    }

    public class Texture : Object
    {
        public int width, height;
        public override string ToString() => width + "x" + height;
    }

    // SetPixel writes the texture's pixel data; Apply uploads it, and GetPixel reads what is shown.
    public class Texture2D : Texture
    {
        Color[] pixels, shown;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; shown = new Color[pixels.Length]; }
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// GetPixel here returns the colours of the last Apply, while Unity's returns what SetPixel
        /// wrote even before Apply.
        /// </summary>
        public Color GetPixel(int x, int y) => shown[y * width + x];
        public void Apply() => shown = (Color[])pixels.Clone();
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        internal abstract Vector3 Center { get; }
        internal abstract Vector3 Extents { get; }
        internal Vector3 Min => Center - Extents;
        internal Vector3 Max => Center + Extents;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        internal override Vector3 Center => transform.position + center;
        /// <summary>
        /// Extents here ignore the transform's scale as well as its rotation, unlike Unity's
        /// collider bounds.
        /// </summary>
        internal override Vector3 Extents => size / 2;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        public Vector3 center;
        internal override Vector3 Center => transform.position + center;
        internal override Vector3 Extents => new Vector3(radius, height / 2, radius);

        /// <summary>
        /// SimpleMove here moves by the full speed, y included, with no gravity or collision, and
        /// always returns true. Unity's ignores y, applies gravity and returns whether the
        /// controller is grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            transform.position += speed * Time.deltaTime;
            return true;
        }
    }

    public struct RaycastHit { public Collider collider; }

    public static class Physics
    {
        static HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

        // A ray that starts inside a box does not hit it, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                Vector3 min = c.Min, max = c.Max;
                double near = 0, far = double.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-6) { if (origin[i] < min[i] || origin[i] > max[i]) far = -1; continue; }
                    double t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                bool inside = Enumerable.Range(0, 3).All(i => origin[i] > min[i] && origin[i] < max[i]);
                if (!inside && near <= far && near <= maxDistance) { maxDistance = (float)near; hitInfo.collider = c; }
            }
            return hitInfo.collider != null;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            Object.FindObjectsOfType<Collider>().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
                (Clamp(position, c.Min, c.Max) - position).magnitude <= radius);

        static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max) =>
            new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));

        // Sends OnTriggerEnter and OnTriggerExit to a trigger's scripts as other boxes start and
        // stop overlapping it; as in Unity, a box that is destroyed or turned off sends no exit.
        internal static void Triggers()
        {
            var boxes = Object.FindObjectsOfType<Collider>().ToDictionary(c => c, c => (min: c.Min, max: c.Max));
            var now = new HashSet<(Collider, Collider)>();
            foreach (var t in boxes.Where(b => b.Key.isTrigger))
                foreach (var o in boxes)
                    if (o.Key.gameObject != t.Key.gameObject && Enumerable.Range(0, 3).All(i => t.Value.min[i] <= o.Value.max[i] && o.Value.min[i] <= t.Value.max[i]))
                        now.Add((t.Key, o.Key));
            var before = touching;
            touching = now;
            foreach (var pair in now.Where(p => !before.Contains(p))) Send(pair.Item1, "OnTriggerEnter", pair.Item2);
            foreach (var pair in before.Where(p => !now.Contains(p) && boxes.ContainsKey(p.trigger) && boxes.ContainsKey(p.other))) Send(pair.trigger, "OnTriggerExit", pair.other);
        }

        static void Send(Collider trigger, string message, Collider other)
        {
            foreach (var c in trigger.gameObject.components.ToList()) Engine.Call(c, message, other);
        }
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
}

namespace UnityEngine.AI
{
    // Walks straight toward its destination; there is no nav mesh.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 destination;
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return hasPath = true;
        }

        void Update()
        {
            Vector3 way = destination - transform.position;
            float step = speed * Time.deltaTime;
            if (hasPath) transform.position = way.magnitude <= step ? destination : transform.position + way.normalized * step;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene { public string name; }

    // No scene files exist, so a load records the scene's name and logs it.
    public static class SceneManager
    {
        internal static string active;

        /// <summary>
        /// The name changes at once here, while Unity finishes a single-mode load in the next
        /// frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            active = sceneName;
            Debug.Log("Loaded scene " + sceneName + " (" + mode + ")");
        }

        public static Scene GetActiveScene() => new Scene { name = active };
    }
}

namespace UnityEngine.TextCore { }

namespace UnityEngine.UIElements { }
