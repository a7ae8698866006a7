// Stand-in for the Unity engine (UnityEngine and its UI, Events, EventSystems and SceneManagement
// parts): a plain replacement with only the types and members that src/ calls, so that the scripts
// compile and run under .NET. Host.cs runs them the way the engine's frame loop does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BigGustave;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in the engine, a destroyed object compares equal to null and is false.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        /// <summary>
        /// Destroys at once, unlike Unity, which destroys objects at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                go.DestroyTree();
            else if (obj is Component component && component)
                component.DestroyComponent();
        }

        // Keeps the object's root through SceneManager.LoadScene.
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            while (!(go.transform.parent is null))
                go = go.transform.parent.gameObject;
            go.kept = true;
        }

        public static Object FindObjectOfType(Type type) =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            all.Add(this);
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        // Awake and OnEnable run at once on an active object, or when it is first switched on.
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
                component.Enable();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SetActive(bool value)
        {
            var tree = Tree().ToList();
            var wasActive = tree.Where(g => g.activeInHierarchy).ToList();
            activeSelf = value;
            foreach (var go in tree.Where(g => g.activeInHierarchy != wasActive.Contains(g)))
                foreach (var component in go.components.ToList())
                    if (value) component.Enable(); else component.Disable();
        }

        IEnumerable<GameObject> Tree() => transform.children.SelectMany(t => t.gameObject.Tree()).Prepend(this);

        internal void DestroyTree()
        {
            if (destroyed)
                return;
            foreach (var child in transform.children.ToList())
                child.gameObject.DestroyTree();
            foreach (var component in components.ToList())
                component.DestroyComponent();
            destroyed = true;
            transform.parent = null;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool awake, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Host.Send(this, "Awake");
            }
            if (!destroyed && this is Behaviour behaviour && behaviour.enabled)
                Host.Send(this, "OnEnable");
        }

        internal void Disable()
        {
            if (this is Behaviour behaviour && behaviour.enabled)
                Host.Send(this, "OnDisable");
        }

        internal void DestroyComponent()
        {
            if (gameObject.activeInHierarchy)
                Disable();
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (gameObject.activeInHierarchy)
                    Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => Host.coroutines.FindAll(c => c.routine == routine).ForEach(Host.End);

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    // Kept in a file in the data folder between launches, as a device keeps them.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string file;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != file)
                {
                    file = path;
                    prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        /// <summary>
        /// Keeps the values as JSON in the data folder and writes the file on every set, unlike
        /// Unity, which keeps them in the platform's own store and writes them on Save or quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Prefs[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var value) && int.TryParse(value, out var number) ? number : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }
    }

    // The host sets the data folder and the identifier.
    public static class Application
    {
        public static string identifier { get; set; } = "";
        public static string persistentDataPath { get; set; } = ".";

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.Quit();
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed sixtieth of a second scaled by timeScale, unlike Unity, which measures each
        /// frame's real duration.
        /// </summary>
        public static float deltaTime => timeScale / 60f;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color green => new Color(0, 1, 0, 1);
        public static Color red => new Color(1, 0, 0, 1);
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public int width { get; private set; }
        public int height { get; private set; }

        // Takes the size of a PNG; false for data that is not one.
        public bool LoadImage(byte[] data)
        {
            // Reads only the size and keeps no pixels. JPG data gives false here, unlike Unity,
            // which decodes both PNG and JPG.
            try
            {
                var png = Png.Open(data);
                width = png.Width;
                height = png.Height;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Ignores rect and pivot, unlike Unity, which uses them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    // Writes a blank PNG the size of the screen times superSize.
    public static class ScreenCapture
    {
        public const int ScreenWidth = 1280, ScreenHeight = 720;

        /// <summary>
        /// Uses a fixed 1280 by 720 size, unlike Unity, which saves the rendered frame at the
        /// screen's real size.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 1) =>
            File.WriteAllBytes(filename, PngBuilder.Create(ScreenWidth * superSize, ScreenHeight * superSize, false).Save());
    }

    // Fetches over http and from file:// URLs; a coroutine that yields it waits until it is done.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<byte[]> download;

        public WWW(string url)
        {
            download = url.StartsWith("file://") ? Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath)) : client.GetByteArrayAsync(url);
        }

        public bool isDone => download.IsCompleted;
        public string error => !isDone || download.IsCompletedSuccessfully ? null : download.Exception?.InnerException?.Message ?? "timed out";
        public byte[] bytes => download.Result;
        public string text => Encoding.UTF8.GetString(bytes);
    }

    // The Android device's package manager: a launch intent is found only for the packages that
    // the host has installed (Host.InstalledPackages).
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "getPackageManager")
                return (T)(object)new AndroidJavaObject();
            if (methodName == "getLaunchIntentForPackage")
                return Host.InstalledPackages.Contains((string)args[0]) ? (T)(object)new AndroidJavaObject() : default;
            // Only the two package-manager calls answer, and any other method throws. GetStatic
            // returns a new object whatever the field, and the class name is ignored, unlike
            // Unity, which calls into the Java runtime.
            throw new Exception("java.lang.NoSuchMethodError: " + methodName);
        }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    public class SerializeField : Attribute { }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (var call in calls.ToList())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Calls the listeners with no interactable check, unlike Unity's Button, which ignores
        /// clicks while it is not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Ends every object of the scene but those kept by DontDestroyOnLoad; the host then builds
        // the scene at that index, if it has one.
        public static void LoadScene(int sceneBuildIndex)
        {
            // Destroys the old objects and rebuilds within this call, unlike Unity, which loads
            // the new scene in the next frame.
            foreach (var go in GameObject.all.Where(g => g.transform.parent is null && !g.kept).ToList())
                Object.Destroy(go);
            Debug.Log("SceneManager: loaded scene " + sceneBuildIndex);
            Host.SceneLoaded?.Invoke(sceneBuildIndex);
        }
    }
}
