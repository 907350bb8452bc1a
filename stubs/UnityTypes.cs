// Stand-in for the Unity engine's value types and services (UnityEngine): vectors, colours, math,
// time, input, screen, log, JSON, the application, PlayerPrefs, the Android bridge and a blank
// texture. Only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            float vx = currentVelocity.x, vy = currentVelocity.y, vz = currentVelocity.z;
            Vector3 result = new Vector3(Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime),
                Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime), Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime));
            currentVelocity = new Vector3(vx, vy, vz);
            return result;
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color magenta { get { return new Color(1, 0, 1); } }
        public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
        public static bool operator !=(Color p, Color q) { return !(p == q); }
        public override bool Equals(object o) { return o is Color c && this == c; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        /// <summary>A critically damped spring toward the target over about smoothTime seconds.</summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float dt = Time.deltaTime;
            smoothTime = Math.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * dt;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (currentVelocity + omega * change) * dt;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if ((target - current > 0f) == (output > target))
            {
                output = target;
                currentVelocity = 0f;
            }
            return output;
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class Time
    {
        internal static long frameCount;
        /// <summary>A fixed step of simulated time, so runs are fast and repeatable.</summary>
        public static float deltaTime { get { return 1f / 60f; } }
        /// <summary>
        /// Counts frames at 60 per second, matching the fixed deltaTime, rather than measuring real
        /// time as Unity does.
        /// </summary>
        public static float time { get { return (float)(frameCount / 60.0); } }
    }

    public static class Input
    {
        internal static KeyCode pressing, pressed;
        public static bool GetKeyUp(KeyCode key) { return pressed == key; }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1280 by 720 here, whereas Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with IncludeFields also writes public properties, which Unity's
        /// JsonUtility leaves out. It also skips private [SerializeField] fields, which Unity's
        /// JsonUtility writes.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true }); }
    }

    public enum RuntimePlatform { Android, WindowsPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>From the setting UNITY_PLATFORM, Android by default.</summary>
        public static RuntimePlatform platform
        {
            get { return Enum.Parse<RuntimePlatform>(Environment.GetEnvironmentVariable("UNITY_PLATFORM") ?? "Android"); }
        }

        /// <summary>
        /// Always reports a local network here, whereas Unity reports the device's actual
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>From the setting UNITY_DATA_PATH, "userdata" under the current folder by default.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? "userdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only prints the address to standard output, whereas Unity opens it in the browser or in
        /// an app that handles it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    /// <summary>Kept in playerprefs.json in persistentDataPath, written on pause and quit.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static string loadedFrom;
        static Store store;

        static Store Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                // Reloads from disk whenever persistentDataPath resolves to another file, so
                // changing UNITY_DATA_PATH switches stores; Unity keeps one store per application.
                if (loadedFrom != file)
                {
                    loadedFrom = file;
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), options) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { DeleteKey(key); store.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); store.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); store.strings[key] = value; }

        public static void DeleteKey(string key)
        {
            Values.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        public static void Save()
        {
            Store current = Values;
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(current, options));
        }
    }

    public class AndroidJavaObject
    {
        protected readonly string javaName;
        public AndroidJavaObject(string javaName) { this.javaName = javaName; }
        /// <summary>
        /// Builds a new T from the dotted name instead of reading the Java static field as Unity
        /// does.
        /// </summary>
        public T GetStatic<T>(string field)
        {
            Console.WriteLine("Android " + javaName + "." + field);
            return (T)Activator.CreateInstance(typeof(T), javaName + "." + field);
        }
        public T Call<T>(string method, params object[] args)
        {
            Console.WriteLine("Android " + javaName + "." + method + "(" + string.Join(", ", args) + ")");
            // Only prints the call and returns default(T), whereas Unity invokes the Java method
            // and returns its result.
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>Missing art is a blank placeholder: a texture of the given size, all transparent.</summary>
    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; name = "texture " + width + "x" + height; }

        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            MemoryStream header = new MemoryStream();
            header.Write(BigEndian(width)); header.Write(BigEndian(height));
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                z.Write(new byte[(width * 4 + 1) * height]);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int)~crc));
        }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class SpaceAttribute : Attribute { }
}
