// Stand-in for Unity's built-in components and devices: an orthographic Camera and the Screen,
// renderers, particle systems and colliders that keep their state and draw nothing, AudioSource
// (keeps what plays and what was played), Input (state the host sets), and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// These are settable fixed sizes with no window behind them; in Unity they read the real
        /// window size and cannot be assigned.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        [SerializeField] bool customProjection;
        [SerializeField] Matrix4x4 custom;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        public Matrix4x4 projectionMatrix
        {
            // Always orthographic and always the full screen: there is no perspective mode or
            // viewport rect, unlike Unity's Camera.
            get => customProjection ? custom : Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
            set { custom = value; customProjection = true; }
        }
        public void ResetProjectionMatrix() => customProjection = false;

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(local.x / (orthographicSize * aspect) * pixelWidth / 2f + pixelWidth / 2f,
                local.y / orthographicSize * pixelHeight / 2f + pixelHeight / 2f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var local = new Vector3((screen.x - pixelWidth / 2f) / (pixelWidth / 2f) * orthographicSize * aspect,
                (screen.y - pixelHeight / 2f) / (pixelHeight / 2f) * orthographicSize, screen.z);
            return transform.position + transform.rotation * local;
        }
        public Ray ScreenPointToRay(Vector3 screen)
        {
            var origin = ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane));
            return new Ray(origin, transform.forward);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public Material material { get => sharedMaterial ?? (sharedMaterial = new Material()); set => sharedMaterial = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        /// <summary>Size in world units of the sprite at scale 1 (the host sets it; 1x1 by default).</summary>
        public Vector2 size = new Vector2(1, 1);
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, new Vector3(size.x, size.y, 0)));
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int playCount;
        public void Play() { isPlaying = true; playCount++; }
    }

    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>Every clip played through this source, in order.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();
        public void Play() { isPlaying = clip != null; if (clip != null) played.Add(clip); }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip c) { if (c != null) played.Add(c); }
    }

    /// <summary>
    /// Numbered from zero, unlike Unity's values (A is 97 there), so keys stored as integers don't
    /// match; Mouse0 to Mouse2 stay consecutive as in Unity, which the button methods rely on when
    /// they add the button number.
    /// </summary>
    public enum KeyCode
    {
        A, D, E, Q, S, W, UpArrow, DownArrow, LeftArrow, RightArrow, LeftAlt, LeftShift,
        Mouse0, Mouse1, Mouse2,
    }

    /// <summary>Keys, buttons, pointer and scroll, set by the host; Down/Up hold for the frame of the change.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
        internal static void EndFrame() { down.Clear(); up.Clear(); mouseScrollDelta = Vector2.zero; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type type) { this.type = type; } }
}
