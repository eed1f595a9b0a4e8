// Stand-in for the Unity engine's Time, Input, Screen, Camera, Application, Debug, Resources,
// TextAsset and PlayerPrefs. The host sets the input and the screen; Debug.Log goes to standard output.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
        public static float time;
        internal static float unscaledTime;

        internal static void Advance(float unscaledDelta)
        {
            // Not capped here; Unity limits deltaTime to Time.maximumDeltaTime, so one long step
            // can move time further than one Unity frame.
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
            unscaledTime += unscaledDelta;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            timeScale = 1;
            time = 0;
            unscaledTime = 0;
        }
    }

    /// <summary>Buttons and keys the host holds down; an "up" lasts for the frame after the release.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> released = new HashSet<string>();
        public static Vector3 mousePosition;

        public static void Press(string name)
        {
            held.Add(name);
        }

        public static void Release(string name)
        {
            if (held.Remove(name))
            {
                released.Add(name);
            }
        }

        /// <summary>
        /// Any name is accepted, and one never pressed gives false; Unity throws for a button not
        /// set up in its input manager.
        /// </summary>
        public static bool GetButton(string name)
        {
            return held.Contains(name);
        }

        public static bool GetButtonUp(string name)
        {
            return released.Contains(name);
        }

        public static bool GetKey(string name)
        {
            return held.Contains(name);
        }

        internal static void EndFrame()
        {
            released.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            released.Clear();
            mousePosition = new Vector3();
        }
    }

    public enum ScreenOrientation
    {
        Portrait
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static ScreenOrientation orientation;
    }

    /// <summary>An orthographic camera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.tag == "MainCamera" && go.GetComponent<Camera>() != null)
                    {
                        return go.GetComponent<Camera>();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Ignores the camera's rotation and always maps as orthographic; Unity's uses the camera's
        /// full transform and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
            // Nothing to draw on.
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>A TextAsset read from Resources/&lt;path&gt;.txt beside the program, or null.</summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
            if (!File.Exists(file))
            {
                return null;
            }
            return new TextAsset { name = path, text = File.ReadAllText(file) };
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : 0;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }
}
