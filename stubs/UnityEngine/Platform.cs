// Stand-in for the Unity engine's services (UnityEngine): input fed by the host, the log, player
// preferences in a file, the screen, the camera, textures and sprites. Nothing renders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum KeyCode { Return, Escape }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    // Landscape is the engine's old name for LandscapeLeft; AutoRotation turns with the device.
    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => Engine.touches.Count;
        public static Touch GetTouch(int index) => Engine.touches[index];
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public static class Time
    {
        /// <summary>Fixed: every frame counts as a fiftieth of a second.</summary>
        public static float deltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string line = message?.ToString() ?? "Null";
            Engine.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Quit only logs and sets Engine.QuitRequested, so the host loop stops reading input;
        /// Unity closes the player instead.
        /// </summary>
        public static void Quit() { Debug.Log("Application: quit"); Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the URL, while Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application: open " + url);
    }

    public static class Screen
    {
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        /// <summary>Which sides AutoRotation may turn to; the device never turns here.</summary>
        public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "device-" + Environment.MachineName;
    }

    /// <summary>Kept in the JSON file that Engine.PrefsFile names; written by Save.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> data;

        internal static Dictionary<string, string> Data => data ?? (data = File.Exists(Engine.PrefsFile)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Engine.PrefsFile))
            : new Dictionary<string, string>());

        public static string GetString(string key) => Data.TryGetValue(key, out string value) ? value : "";
        public static void SetString(string key, string value) => Data[key] = value;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() => Data.Clear();
        public static void Save() => File.WriteAllText(Engine.PrefsFile, JsonConvert.SerializeObject(Data, Formatting.Indented));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also fills properties and dictionaries, which Unity's JsonUtility leaves out.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class TouchScreenKeyboard { }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        internal byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>The device camera: no picture, only whether it runs.</summary>
    public class WebCamTexture : Texture
    {
        public void Play() => Debug.Log("WebCamTexture: device camera on");
        public void Stop() => Debug.Log("WebCamTexture: device camera off");
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }

        /// <summary>
        /// The rect, pivot and pixelsPerUnit arguments are ignored here, while Unity builds the
        /// sprite from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, name = texture.name };
    }

    /// <summary>A perspective camera with a 60 degree field of view over the stand-in's screen.</summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f);
        /// <summary>
        /// Any Camera counts in this stub, while Unity returns only an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = position.z * (float)Math.Tan(Math.PI / 6), halfWidth = halfHeight * Engine.ScreenWidth / Engine.ScreenHeight;
            var local = new Vector3((position.x / Engine.ScreenWidth * 2 - 1) * halfWidth, (position.y / Engine.ScreenHeight * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
