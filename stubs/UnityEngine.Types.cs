// Stand-in for the Unity engine, not the real thing: the values, settings, input, camera, display
// and XR members that the scripts use, with the defaults a fresh Unity player has.
using System;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// Degrees from one direction to the other, counter-clockwise positive.
        /// </summary>
        public static float SignedAngle(Vector2 from, Vector2 to)
        {
            return MathF.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * 180f / MathF.PI;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;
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

        public static Color white => new Color(1, 1, 1);

        /// <summary>
        /// Each channel is compared exactly in this stub, unlike Unity, whose == also counts
        /// colours that differ by a tiny amount as equal.
        /// </summary>
        public static bool operator ==(Color c, Color d) => c.r == d.r && c.g == d.g && c.b == d.b && c.a == d.a;
        public static bool operator !=(Color c, Color d) => !(c == d);
        public override bool Equals(object other) => other is Color c && c == this;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public static class ColorUtility
    {
        /// <summary>
        /// "RRGGBB", each channel clamped to 0..1 and scaled to 0..255.
        /// </summary>
        public static string ToHtmlStringRGB(Color color)
        {
            return string.Concat(new[] { color.r, color.g, color.b }.Select(v => ((int)MathF.Round(Math.Clamp(v, 0f, 1f) * 255f)).ToString("X2")));
        }
    }

    /// <summary>
    /// The Unity console: the console output here.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum KeyCode
    {
        None,
        C,
        Quote
    }

    /// <summary>
    /// The keys that Engine.Frame put down this frame, by name.
    /// </summary>
    public static class Input
    {
        internal static HashSet<string> keys = new HashSet<string>();

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key.ToString());
        public static bool GetKeyDown(string name) => keys.Contains(name);
    }

    public enum StereoTargetEyeMask
    {
        None,
        Left,
        Right,
        Both
    }

    public class Camera : Behaviour
    {
        public int targetDisplay { get; set; }
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;

        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera".
        /// </summary>
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// One monitor unless the host sets more.
    /// </summary>
    public class Display
    {
        public static Display[] displays = { new Display() };

        /// <summary>
        /// The size is fixed at 1920 by 1080 in this stub, unlike Unity, which reports the
        /// monitor's native resolution.
        /// </summary>
        public int systemWidth = 1920;
        public int systemHeight = 1080;
        public int renderingWidth;
        public int renderingHeight;
        public bool active;

        public void Activate(int width, int height, int refreshRate)
        {
            renderingWidth = width;
            renderingHeight = height;
            active = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// This stub builds the path from the working directory, unlike Unity, which gives the
        /// project's Assets folder in the editor and the player's data folder in a build.
        /// </summary>
        public static string dataPath => Environment.CurrentDirectory + "/Assets";
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled = true;
    }
}
