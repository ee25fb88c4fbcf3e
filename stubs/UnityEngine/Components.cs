// Stand-in for the Unity engine's built-in components and assets: simple rigid-body physics,
// renderers with unit-cube bounds, materials, textures (PNG encoding), legacy animation, particle
// systems, and audio whose "speaker" prints each clip a source starts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }
        [NonSerialized] Vector3 m_velocityChange;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_velocityChange += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: m_velocityChange += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: m_velocityChange += force / mass; break;
            }
        }

        /// <summary>
        /// Only velocity, position and rotation are integrated here, with no collisions, drag or
        /// sleeping, unlike Unity's physics engine; force added since the last step is cleared even
        /// when the body is kinematic or inactive.
        /// </summary>
        internal void Step(float dt)
        {
            var change = m_velocityChange;
            m_velocityChange = Vector3.zero;
            if (isKinematic || !gameObject.activeInHierarchy) return;
            velocity += change + (useGravity ? new Vector3(0f, -9.81f, 0f) * dt : Vector3.zero);
            transform.position += velocity * dt;
            float speed = angularVelocity.magnitude;
            if (speed > 0f) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
        }
    }

    public class Collider : Component { }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a new shader with the given name, even for a name that matches no
        /// shader, where Unity returns null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Shader shader { get; private set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_material;
        bool m_ownsMaterial;
        public bool enabled { get; set; } = true;

        /// <summary>The renderer's own copy: changing it leaves the shared material alone.</summary>
        public Material material
        {
            get
            {
                if (!m_ownsMaterial && m_material != null) { m_material = new Material(m_material); m_ownsMaterial = true; }
                return m_material;
            }
            set { m_material = value == null ? null : new Material(value); m_ownsMaterial = true; }
        }

        /// <summary>The world box of a unit cube through the object's transform.</summary>
        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(new Vector3(-0.5f, -0.5f, -0.5f)), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public class Camera : Behaviour { }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        byte[] m_pixels;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGB24, false) { }
        /// <summary>
        /// The format and mip-chain arguments are ignored: every texture here holds three bytes per
        /// pixel, while Unity stores the format that was asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) => Resize(width, height);

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new byte[width * height * 3];
            return true;
        }

        /// <summary>The renderer stand-in's screen is one blank colour: dark blue.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    int i = ((destY + y) * width + destX + x) * 3;
                    m_pixels[i] = 20; m_pixels[i + 1] = 30; m_pixels[i + 2] = 60;
                }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(m_pixels, y * width * 3, width * 3);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            WriteInt(b, 0, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            WriteInt(b, 8 + data.Length, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are dropped, so the sprite keeps only its texture, unlike Unity,
        /// where a sprite takes its rect and pivot from these arguments.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
        public float length { get; set; } = 1f;
        public bool legacy { get; set; }
        public void AddEvent(AnimationEvent evt) => m_events.Add(evt);
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
    }

    /// <summary>Legacy animation: clips play for their length and call their events by name on the
    /// components of this object; nothing is animated.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationClip> m_clips = new List<AnimationClip>();
        [SerializeField] AnimationClip m_clip;
        [NonSerialized] List<AnimationState> m_states;
        [NonSerialized] AnimationState m_current;
        [NonSerialized] float m_time;

        public AnimationClip clip { get => m_clip; set => m_clip = value; }

        List<AnimationState> States()
        {
            if (m_states == null)
            {
                m_states = new List<AnimationState>();
                foreach (var c in m_clips) m_states.Add(new AnimationState { clip = c, name = c.name });
            }
            return m_states;
        }

        /// <summary>
        /// newName is ignored: the state is named after the clip, whereas Unity names the added
        /// state newName.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            m_clips.Add(clip);
            if (m_clip == null) m_clip = clip;
            m_states = null;
        }

        public IEnumerator GetEnumerator() => States().GetEnumerator();

        public bool isPlaying => m_current != null && gameObject.activeInHierarchy;

        public bool Play() => m_clip != null ? Play(m_clip.name) : m_clips.Count > 0 && Play(m_clips[0].name);
        public bool Play(string animation)
        {
            var state = States().Find(s => s.name == animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_current = state;
            m_time = 0f;
            if (!EngineHost.s_playing.Contains(this)) EngineHost.s_playing.Add(this);
            return true;
        }

        public void Stop() { m_current = null; EngineHost.s_playing.Remove(this); }

        internal void Advance(float dt)
        {
            if (m_destroyed || m_current == null) { Stop(); return; }
            if (!gameObject.activeInHierarchy) return;
            float from = m_time;
            m_time += dt * m_current.speed;
            foreach (var evt in m_current.clip.m_events)
                if (evt.time > from - (from == 0f ? 1e-6f : 0f) && evt.time <= m_time) Fire(evt.functionName);
            if (m_time >= m_current.clip.length) Stop();
        }

        void Fire(string function)
        {
            bool received = false;
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
                if (EngineHost.HasMethod(c, function)) { received = true; EngineHost.Send(c, function); }
            if (!received) Debug.LogError("AnimationEvent '" + function + "' on animation '" + m_current?.name + "' has no receiver!");
        }
    }

    /// <summary>Plays for its duration (or until stopped when it loops); nothing is drawn.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float m_startSize = 1f, m_duration = 5f;
        [SerializeField] bool m_loop = true;
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_startTime;

        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public float startSize { get => m_system.m_startSize; set => m_system.m_startSize = value; }
            public float duration { get => m_system.m_duration; set => m_system.m_duration = value; }
            public bool loop { get => m_system.m_loop; set => m_system.m_loop = value; }
        }

        public MainModule main => new MainModule(this);
        public bool isPlaying => m_playing && (m_loop || Time.time - m_startTime < m_duration);
        public void Play() { m_playing = true; m_startTime = Time.time; }
        public void Stop() => m_playing = false;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Every clip that an unmuted source starts is printed with its name.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        [NonSerialized] float m_end = -1f;

        public bool isPlaying => (loop && m_end >= 0f) || Time.time < m_end;
        public void Play()
        {
            m_end = Time.time + (clip != null ? clip.length : 0f);
            Speak(clip, volume);
        }
        public void Stop() => m_end = -1f;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Speak(clip, volumeScale * volume);

        void Speak(AudioClip played, float level)
        {
            if (played == null || mute) return;
            EngineHost.Print("audio", played.name + (Mathf.Approximately(pitch, 1f) ? "" : " pitch " + pitch.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
