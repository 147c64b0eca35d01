// Stand-in for the Unity engine's runtime services: time, input, logging, the application and
// screen, Resources, the assets (sprites, materials, sounds, text), cameras, animators, audio
// sources and coroutine waits. No renderer and no sound output: a played sound is a printed line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode
    {
        C,
        S,
        Escape
    }

    /// <summary>Answers what the host pressed for this frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool mouseUp;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        internal static void Clear()
        {
            keys.Clear();
            mouseUp = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    public enum RuntimePlatform
    {
        Android
    }

    public static class Application
    {
        /// <summary>Set by the host.</summary>
        public static string persistentDataPath { get; set; } = ".";
        public static int targetFrameRate { get; set; }

        /// <summary>The host stands in for the phone.</summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public enum ScreenOrientation
    {
        Portrait
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static ScreenOrientation orientation { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    /// <summary>Serves what the host registered under a path, and TextAssets from Resources/ beside the program.</summary>
    public static class Resources
    {
        private static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        /// <summary>Host: an asset under a path; a GameObject becomes a prefab, out of the scene.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                Engine.MakeAsset(go);
            }
            assets.Add(new KeyValuePair<string, Object>(path, asset));
        }

        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            T found = assets.Where(a => a.Key == path).Select(a => a.Value).OfType<T>().FirstOrDefault();
            if (found == null && typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".bytes");
                if (File.Exists(file))
                {
                    found = (T)(Object)new TextAsset(File.ReadAllBytes(file));
                }
            }
            return found;
        }

        /// <summary>Every asset of that type under the folder, in the order registered.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => a.Value).OfType<T>().ToArray();
        }
    }

    public class TextAsset : Object
    {
        public readonly byte[] bytes;

        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material(string name)
        {
            this.name = name;
        }
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] private Material own;

        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (own == null)
                {
                    own = new Material(sharedMaterial.name + " (Instance)") { color = sharedMaterial.color };
                    sharedMaterial = own;
                }
                return own;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    /// <summary>An orthographic camera looking along +z over the Screen's pixels.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        private float halfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2 * halfWidth) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        internal Vector3 ScreenToWorldPoint(Vector2 s, float z)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (s.x / Screen.width - 0.5f) * 2 * halfWidth, c.y + (s.y / Screen.height - 0.5f) * 2 * orthographicSize, z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The point in the rect's plane that the camera shows at that screen point.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            float z = rect.position.z;
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(screenPoint, z);
            return true;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime;

        public bool IsName(string name) => state == name;
    }

    /// <summary>Records the state played and when; every state lasts one second.</summary>
    public class Animator : Behaviour
    {
        public string state;
        [NonSerialized] private float playedAt;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            state = stateName;
            playedAt = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { state = state, normalizedTime = Time.time - playedAt };
        }
    }

    /// <summary>Prints each sound played, unless its volume is 0.</summary>
    public class AudioSource : Behaviour
    {
        public float pitch = 1;

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (volumeScale > 0)
            {
                Console.WriteLine("[sound] " + clip.name + " pitch " + Mathf.Format(pitch) + " volume " + Mathf.Format(volumeScale));
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Game time too: the host stands in for the clock.</summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    /// <summary>A download that is done at once: the urls here are local files.</summary>
    public class WWW
    {
        public bool isDone => true;

        public WWW(string url)
        {
        }

        public void Dispose()
        {
        }
    }
}
