// Stand-in for the game engine (see README): the value types, clock, input, audio and rendering
// members that the scripts in src/ use. Nothing is drawn or heard: played sounds are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0f, 1f);

        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    /// <summary>
    /// A position; the game is flat, so there is no depth.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)System.Math.Floor(f);

        public static float Clamp(float value, float min, float max) => System.Math.Min(System.Math.Max(value, min), max);

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float PingPong(float t, float length) => length - System.Math.Abs(t % (2 * length) - length);
    }

    /// <summary>
    /// Each frame is 1/60 s of unscaled time; scaled time stands still while timeScale is 0.
    /// </summary>
    public static class Time
    {
        public const float unscaledDeltaTime = 1f / 60f;
        public static float timeScale = 1f;
        public static float time = 0f;

        public static float deltaTime => unscaledDeltaTime * timeScale;
    }

    public enum KeyCode
    {
        W,
        Space,
        Escape
    }

    /// <summary>
    /// The host sets what is held and pressed; presses and the mouse release last one frame.
    /// </summary>
    public static class Input
    {
        public static float horizontal = 0f;
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool mouseUp = false;

        public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : 0f;

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    public static class Application
    {
        public static bool quitRequested = false;

        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Every clip played, with its source's volume and mute at that moment.
        /// </summary>
        public static List<(AudioClip clip, float volume, bool mute)> played = new List<(AudioClip clip, float volume, bool mute)>();

        public float volume = 1f;
        public bool mute;

        public void PlayOneShot(AudioClip clip)
        {
            played.Add((clip, volume, mute));
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class CanvasGroup : Behaviour
    {
        private float shown = 1f;
        public bool blocksRaycasts = true;

        /// <summary>
        /// Kept between 0 and 1.
        /// </summary>
        public float alpha
        {
            get => shown;
            set => shown = Mathf.Clamp01(value);
        }
    }
}
