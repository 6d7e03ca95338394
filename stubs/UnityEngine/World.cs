// Stand-in for the Unity engine: cameras, physics rays on box colliders, animators, nav agents; sound, video, particles and renderers are blank.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Orthographic: a screen point is a point on the view plane, looking along forward.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane)), transform.forward);
        }
        /// <summary>
        /// Maps as an orthographic camera whatever orthographic holds. A perspective camera in
        /// Unity widens the mapped area with depth.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 pos)
        {
            float h = orthographicSize, w = h * aspect;
            var t = transform;
            return t.position + t.right * ((pos.x / Screen.width - 0.5f) * 2 * w) + t.up * ((pos.y / Screen.height - 0.5f) * 2 * h) + t.forward * pos.z;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float h = orthographicSize, w = h * aspect;
            var d = p - transform.position;
            return new Vector3((Vector3.Dot(d, transform.right) / (2 * w) + 0.5f) * Screen.width,
                (Vector3.Dot(d, transform.up) / (2 * h) + 0.5f) * Screen.height, Vector3.Dot(d, transform.forward));
        }
    }

    /// <summary>The project's layer settings are not here: a user layer gets the next free number (from 8) on first use.</summary>
    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
        public static int GetMask(params string[] layerNames) { return layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
    }

    public class AudioListener : Behaviour { }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Slab test in the collider's local space.
        internal bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var o = transform.InverseTransformPoint(ray.origin) - center;
            var d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] / 2;
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < -half || o[i] > half) return false; continue; }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < tmin || tmax < 0) return false;
            // An origin inside the box counts as a hit at distance 0. Unity's raycasts do not
            // detect colliders that contain the ray's origin.
            float t = Math.Max(tmin, 0);
            var point = ray.origin + ray.direction * t;
            var dist = Vector3.Distance(ray.origin, point);
            if (dist > maxDistance) return false;
            hit = new RaycastHit { point = point, distance = dist, collider = this };
            return true;
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<BoxCollider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, maxDistance, out var hit)) hits.Add(hit);
            // Only enabled BoxColliders are tested, and hits come back sorted nearest first. Unity
            // tests every collider kind and gives RaycastAll results in no guaranteed order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }
    public class AnimationClip : Object
    {
        public float length { get { return 0; } }
    }
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>Keeps its parameters and current state; there is no art, so clips have no length.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        public float speed { get; set; } = 1;
        public float playbackTime { get; set; }
        public void Play(string stateName) { state = stateName; }
        /// <summary>
        /// The layer and normalizedTime are ignored. Unity starts the state at that point of its
        /// clip on that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state } } }; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        // Blank clips have no length: only a looping source keeps playing.
        public bool isPlaying { get { return playing && loop && clip; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying { get { return playing; } }
        public float time { get; set; }
        public void Play() { playing = true; }
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Clear() { }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) { }
    }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
        public int sortingOrder { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
    }
    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class CanvasRenderer : Component { }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight to its destination at its speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool hasPath;
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120;
        public bool isStopped { get; set; }
        public bool pathPending { get { return false; } }
        public Vector3 destination { get { return hasPath ? target : transform.position; } set { SetDestination(value); } }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, target) : 0; } }
        public bool SetDestination(Vector3 target) { this.target = target; hasPath = true; return true; }

        void Update()
        {
            if (!hasPath || isStopped) return;
            var next = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            var dir = next - transform.position;
            // The agent turns to face its step at once, ignoring angularSpeed. A Unity agent turns
            // at most angularSpeed degrees per second.
            if (dir.sqrMagnitude > 0) transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.z).sqrMagnitude > 0 ? new Vector3(dir.x, 0, dir.z) : transform.forward);
            transform.position = next;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public double time { get; set; }
        public Texture texture { get { return null; } }
        public bool sendFrameReadyEvents { get; set; }
        public event EventHandler prepareCompleted;
        public event FrameReadyEventHandler frameReady;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
