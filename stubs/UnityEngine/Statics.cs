// Stand-in for the UnityEngine engine's services (not rebuilt): time, input set by the host or a
// test for the next frame, screen modes, scene loading, in-memory player prefs, camera, resources,
// sprites and audio (nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plain static state the host or a test sets directly; Engine.Frame advances Time and clears
    /// the one-frame input events.
    /// </summary>
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time;
        public static float timeScale = 1f;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly bool[] mouseHeld = new bool[2], mouseUp = new bool[2];
        static readonly HashSet<string> buttonsDown = new HashSet<string>(), buttonsHeld = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
        public static bool GetButton(string name) => buttonsHeld.Contains(name);
        public static bool GetButtonUp(string name) => buttonsUp.Contains(name);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// An axis never set reads 0 here, as an unknown button reads false, where Unity throws for
        /// names not set up in its input manager.
        /// </summary>
        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out float value) ? value : 0f;

        // Stand-in only: input for the next frame. Held states last until changed; up and down
        // events last one frame.
        public static void SetMouse(int button, bool held, bool released)
        {
            mouseHeld[button] = held;
            mouseUp[button] = released;
        }

        public static void SetButton(string name, bool held, bool released)
        {
            if (held && !buttonsHeld.Contains(name))
            {
                buttonsDown.Add(name);
            }
            if (held)
            {
                buttonsHeld.Add(name);
            }
            else
            {
                buttonsHeld.Remove(name);
            }
            if (released)
            {
                buttonsUp.Add(name);
            }
        }

        public static void SetKeyDown(KeyCode key) => keysDown.Add(key);
        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void EndFrame()
        {
            mouseUp[0] = mouseUp[1] = false;
            buttonsDown.Clear();
            buttonsUp.Clear();
            keysDown.Clear();
        }
    }

    // The display offers a fixed list of modes.
    public static class Screen
    {
        public static Resolution[] resolutions =
        {
            new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 },
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 }
        };
        public static int width = 1280, height = 720;
        public static bool fullScreen;

        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int width, int height, bool fullScreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullScreen;
        }
    }

    public static class Application
    {
        public static string dataPath => System.AppContext.BaseDirectory;

        // Loads at the end of the frame.
        public static void LoadLevel(string name) => Engine.LoadLevel(name);

        public static void Quit() => Engine.quitRequested = true;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key) => values.TryGetValue(key, out var value) && value is int i ? i : 0;
        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out var value) && value is string s ? s : "";
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public class Camera
    {
        /// <summary>
        /// Always the same camera, never null, unlike Unity, which gives null when no camera is
        /// tagged main.
        /// </summary>
        public static Camera main { get; } = new Camera();
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        // A registered asset, or for a sprite or clip of an unregistered name a blank placeholder.
        public static T Load<T>(string name) where T : Object
        {
            if (Engine.assets.TryGetValue(name, out var asset))
            {
                return asset as T ?? asset.GetComponent<T>();
            }
            if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip))
            {
                return null;
            }
            // Unity returns null for a missing resource; this gives a reused blank object instead.
            if (!placeholders.TryGetValue(typeof(T).Name + name, out var placeholder))
            {
                placeholder = placeholders[typeof(T).Name + name] = (Object)System.Activator.CreateInstance(typeof(T));
                placeholder.name = name;
            }
            return (T)placeholder;
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f);
        public Sprite sprite;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        /// <summary>
        /// Plays nothing, unlike Unity.
        /// </summary>
        public void Play() { }
    }
}
