// Stand-in for Unity's leaf components and input (UnityEngine): Camera, Canvas, CanvasGroup, AudioSource, AudioListener, AudioClip, Animation, Animator, ParticleSystem, Renderer, Material, Mesh, MeshFilter, 2D colliders, Physics2D, Input, Touch.
// Plain state holders. Host side (not Unity API):
// - Input: SetMouse(Vector3 position, bool held) sets Input.mousePosition and whether button 0 is held; going from
//   not held to held makes GetMouseButtonDown(0) true for the next frame the host steps (FrameLoop.Step) and, before
//   that step, for direct calls. SetTouches(params Vector2[] positions) sets the touches (none: SetTouches()).
//   PressKey(KeyCode) makes GetKeyDown(key) true for that same frame. Input.Reset() (internal) clears all;
//   FrameLoop.Reset calls it.
// - AudioClip.length is settable: a clip with length > 0 stops playing after that many seconds
//   of Time.time; length 0 (a placeholder) plays until Stop.
// - Animator records what the game asked: playedStates / lastPlayedState, triggers.
// - Animation keeps an AnimationState per name asked (this[name]), created on first use; Play marks it playing.
// - Camera.main: the first live Camera, enabled, on an active object tagged "MainCamera" (creation order).
//   Screen to world is orthographic and unrotated: world = camera position + (screen - screen centre) *
//   (2 * orthographicSize / Screen.height), z = camera z + screen z.
// - Physics2D.OverlapPoint tests live, enabled 2D colliders on active objects, in creation order, by their shape
//   (polygon path 0) scaled by the transform's lossyScale around transform.position.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();

        public Camera() { s_All.Add(this); }

        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>Screen.width / Screen.height.</summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c == null);
                foreach (Camera c in s_All)
                {
                    if (Collider2D.InScene(c) && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) * unit,
                               cam.y + (position.y - Screen.height / 2f) * unit,
                               cam.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, transform.forward);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class AudioClip : UnityEngine.Object
    {
        /// <summary>Seconds; 0 = unknown (plays until stopped). Settable here (host side).</summary>
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;

        bool m_Playing;
        float m_StartTime;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (clip != null && clip.length > 0f && Time.time - m_StartTime >= clip.length)
                    m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.time;
        }

        public void Stop() { m_Playing = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        bool m_Playing;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_States.TryGetValue(name, out s))
                {
                    s = new AnimationState();
                    m_States[name] = s;
                }
                return s;
            }
        }

        public bool isPlaying { get { return m_Playing; } }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            m_Playing = true;
            return true;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void Rewind()
        {
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>Every state passed to Play, in order (host-readable).</summary>
        public List<string> playedStates = new List<string>();

        public string lastPlayedState { get { return playedStates.Count > 0 ? playedStates[playedStates.Count - 1] : null; } }

        public void Play(string stateName)
        {
            playedStates.Add(stateName);
        }

        /// <summary>Every trigger passed to SetTrigger, in order (host-readable).</summary>
        public List<string> triggers = new List<string>();

        public void SetTrigger(string name) { triggers.Add(name); }

        public void Stop() { }

        /// <summary>Ends Unity's recorder playback mode; there is none here.</summary>
        public void StopPlayback() { }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color;
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }
        }

        internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

        public MainModule main { get { return new MainModule(this); } }
        public void Play() { }
        public void Stop() { }
    }

    public class Material : UnityEngine.Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : new Vector4(0f, 0f, 0f, 0f); }

        public void SetTextureScale(string name, Vector2 value) { m_TextureScales[name] = value; }
        public Vector2 GetTextureScale(string name) { Vector2 v; return m_TextureScales.TryGetValue(name, out v) ? v : Vector2.one; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        /// <summary>A blank material when none was given.</summary>
        public Material material
        {
            get { if (m_Material == null) m_Material = new Material(); return m_Material; }
            set { m_Material = value; }
        }
    }

    public sealed class Mesh : UnityEngine.Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        /// <summary>An empty mesh when none was given.</summary>
        public Mesh mesh
        {
            get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Collider2D : Behaviour
    {
        static readonly List<Collider2D> s_All = new List<Collider2D>();

        public Collider2D() { s_All.Add(this); }

        internal static List<Collider2D> Live()
        {
            s_All.RemoveAll(c => c == null);
            return s_All;
        }

        // Enabled, on an active object of the scene (not a loaded prefab asset).
        internal static bool InScene(Behaviour c)
        {
            return c != null && (object)c.gameObject != null && !c.gameObject.m_isAsset && c.enabled && c.gameObject.activeInHierarchy;
        }

        internal virtual bool Contains(Vector2 point) { return false; }

        // The point in the collider's local (unscaled) space around its offset.
        internal Vector2 ToLocal(Vector2 point)
        {
            Vector3 p = transform.position;
            Vector3 s = transform.lossyScale;
            return new Vector2((s.x != 0f ? (point.x - p.x) / s.x : float.PositiveInfinity),
                               (s.y != 0f ? (point.y - p.y) / s.y : float.PositiveInfinity));
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        /// <summary>Path 0 (Unity's points).</summary>
        public Vector2[] points { get; set; } = new Vector2[0];

        public Vector2[] GetPath(int index)
        {
            if (index != 0) throw new ArgumentOutOfRangeException("index");
            return (Vector2[])points.Clone();
        }

        internal override bool Contains(Vector2 point)
        {
            Vector2 l = ToLocal(point);
            bool inside = false;
            Vector2[] pts = points;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                if ((pts[i].y > l.y) != (pts[j].y > l.y) &&
                    l.x < (pts[j].x - pts[i].x) * (l.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            foreach (Collider2D c in Collider2D.Live())
            {
                if (Collider2D.InScene(c) && c.Contains(point))
                    return c;
            }
            return null;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static Vector3 s_MousePosition;
        static bool s_MouseHeld;
        static int s_MouseDownFrame = int.MinValue;
        static readonly Dictionary<KeyCode, int> s_KeyDownFrame = new Dictionary<KeyCode, int>();
        static Touch[] s_Touches = new Touch[0];

        // A press set now counts for the frame the host steps next (and for direct calls before it).
        static int PressFrame { get { return FrameLoop.FrameCount; } }
        static bool IsThisFrame(int pressFrame) { return pressFrame != int.MinValue && FrameLoop.FrameCount <= pressFrame + 1; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseHeld && IsThisFrame(s_MouseDownFrame); }

        public static bool GetKeyDown(KeyCode key)
        {
            int f;
            return s_KeyDownFrame.TryGetValue(key, out f) && IsThisFrame(f);
        }

        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        /// <summary>Host side: the mouse position and whether button 0 is held.</summary>
        public static void SetMouse(Vector3 position, bool held)
        {
            s_MousePosition = position;
            if (held && !s_MouseHeld) s_MouseDownFrame = PressFrame;
            s_MouseHeld = held;
        }

        /// <summary>Host side: GetKeyDown(key) is true for the next frame.</summary>
        public static void PressKey(KeyCode key) { s_KeyDownFrame[key] = PressFrame; }

        /// <summary>Host side: the current touches (none when called without positions).</summary>
        public static void SetTouches(params Vector2[] positions)
        {
            s_Touches = new Touch[positions.Length];
            for (int i = 0; i < positions.Length; i++) s_Touches[i] = new Touch { position = positions[i] };
        }

        internal static void Reset()
        {
            s_MousePosition = Vector3.zero;
            s_MouseHeld = false;
            s_MouseDownFrame = int.MinValue;
            s_KeyDownFrame.Clear();
            s_Touches = new Touch[0];
        }
    }
}
