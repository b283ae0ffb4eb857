// Stand-in for the Unity engine (UnityEngine): time, input, screen, log, PlayerPrefs, Resources,
// animation, audio, light, camera and the device's vibration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static int frameCount;
        /// <summary>
        /// A fixed 0.02 for every frame, whatever time the frame took; Unity gives the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => (float)now;
        /// <summary>
        /// The same clock as time; Unity restarts timeSinceLevelLoad at each scene load.
        /// </summary>
        public static float timeSinceLevelLoad => (float)now;
    }

    public enum KeyCode { None = 0, Alpha1 = 49, E = 101, G = 103, Q = 113 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        internal static void EndFrame()
        {
            keysDown.Clear();
            touches.Clear();
        }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720; Unity gives the window's current size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Log(string message, string stackTrace, LogType type) => logMessageReceived?.Invoke(message, stackTrace, type);
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), "", LogType.Log);
        public static void LogError(object message) => Application.Log(message?.ToString(), "", LogType.Error);
        public static void LogException(Exception exception) => Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        /// <summary>
        /// Draws nothing; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Handheld
    {
        // A device's vibration: nothing to do here.
        public static void Vibrate() { }
    }

    /// <summary>Kept in a file in the user's config folder, as Unity does; written on Save and on quit.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "Game", "prefs.json");
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The host's part: an asset or prefab under a Resources path. A prefab lives
        /// outside the scene.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) go.isPrefab = true;
            asset.name = path.Split('/').Last();
            assets[path] = asset;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            // Missing art is a blank placeholder.
            return systemTypeInstance == typeof(AudioClip) ? new AudioClip { name = path.Split('/').Last() } : null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => a.Value).OfType<T>().ToArray();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
    }

    public class Animation : Behaviour
    {
        string playing;
        /// <summary>
        /// Only records the name and always returns true; Unity returns false when the Animation
        /// has no clip of that name.
        /// </summary>
        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }
        /// <summary>
        /// Stays true from Play until another name is played, since nothing here ends a clip;
        /// Unity's turns false once the clip finishes.
        /// </summary>
        public bool IsPlaying(string name) => playing == name;
    }

    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets isPlaying, to whether a clip is assigned, and it stays that way with no sound
        /// made; Unity's isPlaying turns false when a clip that doesn't loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
    }

    public class Light : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>A ray from the camera along its view through that screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float x = (pos.x / Screen.width * 2 - 1) * h * Screen.width / Screen.height;
            float y = (pos.y / Screen.height * 2 - 1) * h;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }
}
