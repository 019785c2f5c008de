// Stand-in for the Unity engine (UnityEngine and its SceneManagement, Networking and Video parts): only what
// the scripts in src/ call, written from their calls, with a simulated frame loop in place of the player.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class Header : Attribute
    {
        public Header(string header) { }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var clone = new GameObject(original.name + "(Clone)");
            // Copies the components shallowly, skipping the transform, and leaves the children
            // behind, unlike Unity, which copies the whole hierarchy.
            foreach (var c in original.components.Skip(1)) clone.Add((Component)c.MemberwiseClone());
            clone.SetActive(original.activeSelf);
            clone.transform.SetParent(parent);
            return clone;
        }
    }

    public class GameObject : Object
    {
        // The objects of the open scene.
        public static List<GameObject> all = new();
        internal List<Component> components = new();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = Add(new RectTransform());
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new() => Add(new T());
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        /// <summary>
        /// Includes inactive children, unlike Unity's GetComponentsInChildren without arguments.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component =>
            GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        internal T Add<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : Component => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new();
        public Transform parent { get; private set; }
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public struct Vector2
    {
        public static Vector2 zero => default;
    }

    /// <summary>
    /// A colour here is a name printed by ToString, unlike Unity's four-float RGBA struct.
    /// </summary>
    public readonly record struct Color(string name)
    {
        public static readonly Color green = new("green"), red = new("red"), white = new("white");
        public override string ToString() => name;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Renderer : Behaviour { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    // What plays keeps whether it was told to play.
    public class Playable : Behaviour
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Playable { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip played;
        public void PlayOneShot(AudioClip clip) => played = clip;
    }

    public class Animator : Behaviour
    {
        public string state = "";
        public void Play(string stateName) => state = stateName;
        public void Rebind() => state = "";
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new(state);
    }

    public readonly record struct AnimatorStateInfo(string state)
    {
        public bool IsName(string name) => name == state;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Console.WriteLine(message);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.now + time));
        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => c.owner == this);

        /// <summary>
        /// Returns nothing, unlike Unity, which returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var c = new Engine.Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            Engine.Step(c);
        }
    }

    public class WaitForSeconds
    {
        internal readonly double until;
        public WaitForSeconds(float seconds) => until = Engine.now + seconds;
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    // The player's loop, in simulated time: the example runs frames and opens the first scene through it.
    public static class Engine
    {
        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
        }

        internal static double now;
        internal static List<Coroutine> coroutines = new();
        internal static List<(MonoBehaviour owner, string method, double at)> invokes = new();
        internal static List<GameObject> destroyed = new();
        static readonly HashSet<MonoBehaviour> started = new();

        public static void Reset()
        {
            Clear();
            now = 0;
            PlayerPrefs.prefs.Clear();
            Input.mouse = Application.quit = Vuforia.VuforiaRenderer.Instance.paused = false;
        }

        internal static void Clear()
        {
            GameObject.all.Clear();
            coroutines.Clear();
            invokes.Clear();
            started.Clear();
        }

        public static void Frame()
        {
            // Only Start and Update are called, and Start only on active objects; Unity also calls
            // Awake, OnEnable, LateUpdate and others.
            Start();
            foreach (var b in Behaviours()) Call(b, "Update");
            now += Time.deltaTime;
            foreach (var c in coroutines.ToList())
            {
                if (coroutines.Contains(c) && c.routine.Current switch
                    {
                        WaitForSeconds w => now >= w.until,
                        AsyncOperation a => a.isDone,
                        _ => true
                    }) Step(c);
            }
            foreach (var i in invokes.Where(i => now >= i.at).ToList())
            {
                invokes.Remove(i);
                Call(i.owner, i.method);
            }
            foreach (var g in destroyed)
            {
                g.transform.SetParent(null);
                GameObject.all.Remove(g);
            }
            destroyed.Clear();
            if (SceneManager.Load()) Start();
        }

        internal static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext()) coroutines.Remove(c);
        }

        static void Start()
        {
            foreach (var b in Behaviours())
                if (started.Add(b) && Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
        }

        static List<MonoBehaviour> Behaviours() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();

        static object Call(object obj, string method) =>
            obj.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(obj, null);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 0.1 s, while Unity measures real frame time.
        /// </summary>
        public static float deltaTime = 0.1f;
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase;
    }

    // Set by the example from the typed actions.
    public static class Input
    {
        public static bool mouse;
        public static KeyCode? keyDown;
        public static Touch[] touches = { };
        public static int touchCount => touches.Length;
        /// <summary>
        /// The button number is ignored.
        /// </summary>
        public static bool GetMouseButton(int button) => mouse;
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Floor(float f) => MathF.Floor(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept only in memory and cleared by Reset, while Unity saves them across runs.
        /// </summary>
        internal static Dictionary<string, object> prefs = new();
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static string GetString(string key) => prefs.GetValueOrDefault(key) as string ?? "";
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void SetInt(string key, int value) => prefs[key] = value;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Application
    {
        public static bool quit;
        public static void Quit() => quit = true;
    }

    public class WWWForm
    {
        internal Dictionary<string, string> fields = new();
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The example registers a builder for each scene name.
        public static Dictionary<string, Action> builders = new();
        public static string current;
        static string next;
        static AsyncOperation operation;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            next = sceneName;
            return operation = new AsyncOperation();
        }

        internal static bool Load()
        {
            if (next == null) return false;
            Engine.Clear();
            current = next;
            next = null;
            builders[current]();
            operation.isDone = true;
            return true;
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        string url;
        WWWForm form;
        public bool isNetworkError, isHttpError;
        public string error;
        public readonly DownloadHandler downloadHandler = new();

        public static UnityWebRequest Post(string uri, WWWForm form) => new() { url = uri, form = form };

        /// <summary>
        /// Sends synchronously and returns a finished operation, while Unity sends in the
        /// background.
        /// </summary>
        public AsyncOperation SendWebRequest()
        {
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var response = http.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) });
                downloadHandler.text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                isHttpError = !response.IsSuccessStatusCode;
                if (isHttpError) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new AsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public string text;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Playable
    {
        public VideoClip clip;
    }
}
