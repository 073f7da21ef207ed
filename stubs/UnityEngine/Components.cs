// Stand-in for Unity's assets and built-in components that hold values for the scripts (nothing is
// drawn or heard): Sprite, Texture2D, AudioClip, Material, AudioSource, Animator, SpriteRenderer,
// LineRenderer, ParticleSystem, Camera (orthographic, 1280x720) and GUI; WWW as a real HTTP GET and
// Ping as a real ICMP echo to the host in PING_HOST.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Most components here only store what scripts set and hand it back. The Animator is the
    /// exception: SetBool sets the active state of bound objects and schedules matching events
    /// through Engine.After, which later send their method name to the object, and Enter fires
    /// parameterless events once. WWW and Ping start their work on a background task when
    /// constructed, and isDone, error, bytes and time only poll that task.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; protected set; } = 1;
        public int height { get; protected set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; } = new Texture2D();
        public Bounds bounds { get; } = new Bounds(Vector3.zero, Vector3.one);
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports one second here, where Unity gives the clip's real duration.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake;
        public float pitch = 1f;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        /// <summary>
        /// Plays nothing here, where Unity plays the clip once without replacing the source's clip.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>Animation events the owning prefab gives: a bool parameter set to a value fires
        /// a method on the animator's object after a delay (scaled seconds); an event without a
        /// parameter fires when the default state starts.</summary>
        [SerializeField] internal List<AnimationEvent> events = new List<AnimationEvent>();

        /// <summary>Objects an animation shows or hides: a bool parameter sets their active state.</summary>
        [SerializeField] internal List<AnimationBinding> bindings = new List<AnimationBinding>();

        public float speed = 1f;

        public void BindActive(string parameter, GameObject target)
        {
            bindings.Add(new AnimationBinding { parameter = parameter, target = target });
            target.SetActive(GetBool(parameter));
        }

        public void AddEvent(string parameter, bool value, string method, float delay)
        {
            events.Add(new AnimationEvent { parameter = parameter, value = value, method = method, delay = delay });
        }

        bool entered;

        /// <summary>The default state starts: events without a parameter fire.</summary>
        internal void Enter()
        {
            if (entered) return;
            entered = true;
            foreach (var e in events)
                if (string.IsNullOrEmpty(e.parameter)) Fire(e);
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
            foreach (var b in bindings)
                if (b.parameter == name && b.target != null) b.target.SetActive(value);
            foreach (var e in events)
                if (e.parameter == name && e.value == value) Fire(e);
        }

        // The event's method runs on this object after its delay, unless the object is gone by then.
        void Fire(AnimationEvent e)
        {
            Engine.After(e.delay, () => { if (this != null) gameObject.SendMessage(e.method); });
        }

        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        /// <summary>
        /// A trigger stays true here until ResetTrigger, where Unity clears it once a transition
        /// consumes it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        /// <summary>
        /// Does nothing here, while Unity switches to the named state; bindings and events react
        /// only to SetBool.
        /// </summary>
        public void Play(string stateName) { }
    }

    [Serializable]
    public class AnimationEvent
    {
        public string parameter;
        public bool value;
        public string method;
        public float delay;
    }

    [Serializable]
    public class AnimationBinding
    {
        public string parameter;
        public GameObject target;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        /// <summary>
        /// Bounds come from the transform's position and lossy scale alone, where Unity measures
        /// the drawn geometry.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] points = new Vector3[2];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop;
        public Color startColor = Color.white;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;
        float? aspectValue;

        public float aspect { get { return aspectValue ?? (float)Screen.width / Screen.height; } set { aspectValue = value; } }

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// Always projects orthographically and ignores the camera's rotation, even with
        /// orthographic false, unlike Unity, which then uses a perspective projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3((p.x - c.x + halfW) / (2 * halfW) * Screen.width, (p.y - c.y + halfH) / (2 * halfH) * Screen.height, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3(c.x - halfW + s.x / Screen.width * 2 * halfW, c.y - halfH + s.y / Screen.height * 2 * halfH, c.z + s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Task<byte[]> task;

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            task = client.GetByteArrayAsync(url);
        }

        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!task.IsCompleted) return null;
                if (task.IsFaulted) return task.Exception.GetBaseException().Message;
                if (task.IsCanceled) return "Request timed out";
                return null;
            }
        }

        public byte[] bytes { get { return task.IsCompletedSuccessfully ? task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public void Dispose() { }
    }

    public sealed class Ping
    {
        readonly Task<int> task;

        /// <summary>The address the game names is not contacted: the echo goes to PING_HOST
        /// (127.0.0.1 when unset), the machine's setting for where the game's servers are.</summary>
        public Ping(string address)
        {
            this.ip = address;
            string host = Environment.GetEnvironmentVariable("PING_HOST");
            if (string.IsNullOrEmpty(host)) host = "127.0.0.1";
            task = Task.Run(() =>
            {
                try
                {
                    using (var p = new System.Net.NetworkInformation.Ping())
                    {
                        var sw = System.Diagnostics.Stopwatch.StartNew();
                        var reply = p.Send(host, 2000);
                        if (reply.Status != System.Net.NetworkInformation.IPStatus.Success) return -1;
                        return Math.Max(1, (int)Math.Ceiling(Math.Max(reply.RoundtripTime, sw.Elapsed.TotalMilliseconds)));
                    }
                }
                catch (Exception) { return -1; }
            });
        }

        public string ip { get; }
        public bool isDone { get { return task.IsCompleted; } }
        public int time { get { return task.IsCompleted ? task.Result : -1; } }
        public void DestroyPing() { }
    }
}
