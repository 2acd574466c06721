// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.Advertisements):
// time, input, screen, camera, application, log, PlayerPrefs and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.time;
    }

    public enum KeyCode { None, Space, Escape, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        static bool pointerDown, wasDown, downThisFrame, upThisFrame;
        static HashSet<KeyCode> queued = new HashSet<KeyCode>(), keysThisFrame = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// The button argument is ignored, so every button reads the one pointer; Unity reads each
        /// button on its own.
        /// </summary>
        public static bool GetMouseButton(int button) => pointerDown;
        public static bool GetMouseButtonDown(int button) => downThisFrame;
        public static bool GetMouseButtonUp(int button) => upThisFrame;
        public static bool GetKeyDown(KeyCode key) => keysThisFrame.Contains(key);

        // The host's part: where the pointer is and whether it is held, and the keys that are
        // pressed in the next frame.
        public static void SetPointer(Vector3 screenPosition, bool down)
        {
            mousePosition = screenPosition;
            pointerDown = down;
        }

        public static void PressKey(KeyCode key) => queued.Add(key);

        internal static void BeginFrame()
        {
            downThisFrame = pointerDown && !wasDown;
            upThisFrame = !pointerDown && wasDown;
            wasDown = pointerDown;
            keysThisFrame = queued;
            queued = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            pointerDown = wasDown = false;
            queued.Clear();
            keysThisFrame.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// fullscreen is ignored here, unlike Unity, where SetResolution also switches full-screen
        /// mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Assumes an orthographic, unrotated camera filling the whole screen; Unity uses the
        /// camera's full projection and viewport.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Both values are fixed here; Unity takes them from the project's player settings.
        /// </summary>
        public static string companyName => "CyneVik";
        public static string bundleIdentifier => "com.CyneVik.BallShooter";
        public static event Action quitting;

        /// <summary>
        /// Only writes a console line; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        /// <summary>
        /// Also adds the exception to Engine.Exceptions, which Unity's LogException does not do.
        /// </summary>
        public static void LogException(Exception exception)
        {
            Engine.Exceptions.Add(exception);
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.Split('\n')[0].Trim());
        }
    }

    // Values are kept in a file, so progress survives a restart. The setting PLAYERPREFS_FILE
    // names it; without it the file is player.prefs in the working folder.
    public static class PlayerPrefs
    {
        public static string FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "player.prefs";
        static Dictionary<string, int> values;
        static string loadedFrom;

        static Dictionary<string, int> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                        foreach (string[] kv in File.ReadAllLines(FilePath).Select(l => l.Split('=')).Where(kv => kv.Length == 2))
                            values[kv[0]] = int.Parse(kv[1]);
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        /// <summary>
        /// Each SetInt rewrites the whole file at once; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        static void Save() => File.WriteAllLines(FilePath, Values.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => kv.Key + "=" + kv.Value));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
        public string name { get; }
        public int buildIndex { get; }
    }

    // Loading takes effect at the start of the next frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(Engine.SceneAt(sceneBuildIndex));
        public static Scene GetActiveScene() => Engine.activeScene;
    }
}

namespace UnityEngine.Advertisements
{
    // Unity Ads, which z_CanvasGameplay imports and no line calls: the game shows its ads through
    // CyneVik.Ads.AdManager.
    public static class Advertisement { }
}
