// Stand-in for the Unity engine: the player loop, input, time, saved prefs, resources and WWW.
// Player, Input's Press/Move/Release/PressKey, Resources.Register, PlayerPrefs.Open and
// Application.quitRequested are the host's side; the rest is what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene one frame at a time: Awake, Start, FixedUpdate, Update, then due coroutines.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static int _frame;

        public static IEnumerable<GameObject> Roots
        {
            get { return Objects.Where(o => o.transform.parent == null).ToArray(); }
        }

        /// <summary>
        /// Starts from an empty scene.
        /// </summary>
        public static void Reset()
        {
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Resources.Prefabs.Clear();
            _frame = 0;
            Time.now = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Input.Release();
            Input.EndFrame();
            Application.quitRequested = false;
            AudioListener.volume = 1;
        }

        public static void Frame(float step)
        {
            _frame++;
            Time.deltaTime = step * Time.timeScale;
            Time.now += Time.deltaTime;
            foreach (MonoBehaviour behaviour in Live(b => !b.awoken))
            {
                Wake(behaviour);
            }
            foreach (MonoBehaviour behaviour in Live(b => b.awoken && !b.started && b.enabled))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            // FixedUpdate runs exactly once per frame whatever fixedDeltaTime is, and it sees the
            // frame's deltaTime; Unity runs it zero or more times on a fixed step, with
            // fixedDeltaTime as deltaTime. LateUpdate is never called.
            foreach (MonoBehaviour behaviour in Live(b => b.started && b.enabled))
            {
                Call(behaviour, "FixedUpdate");
            }
            foreach (MonoBehaviour behaviour in Live(b => b.started && b.enabled))
            {
                Call(behaviour, "Update");
            }
            foreach (Coroutine routine in Coroutines.ToArray())
            {
                if (!routine.Done && (routine.Owner.destroyed || Due(routine)))
                {
                    Step(routine);
                }
            }
            Coroutines.RemoveAll(c => c.Done);
            Input.EndFrame();
        }

        static MonoBehaviour[] Live(Func<MonoBehaviour, bool> which)
        {
            Behaviours.RemoveAll(b => b.destroyed);
            return Behaviours.Where(b => b.gameObject.activeInHierarchy && which(b)).ToArray();
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Call(behaviour, "Awake");
        }

        /// <summary>
        /// Message methods are private, so they are found by name; an exception is printed and
        /// the frame goes on.
        /// </summary>
        internal static object Call(MonoBehaviour behaviour, string method)
        {
            for (Type type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info != null)
                {
                    try
                    {
                        return info.Invoke(behaviour, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Print(e.InnerException);
                        return null;
                    }
                }
            }
            return null;
        }

        internal static void Print(object line)
        {
            Exception e = line as Exception;
            Console.WriteLine(e == null ? line : e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace.Split('\n')[0]);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine coroutine = new Coroutine { Owner = owner, Routine = routine, Name = name, Done = routine == null };
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine coroutine in Coroutines.Where(c => c.Owner == owner && c.Name == name))
            {
                coroutine.Done = true;
            }
        }

        static bool Due(Coroutine coroutine)
        {
            if (coroutine.Request != null)
            {
                // Waiting blocks the whole frame until the request ends, where Unity keeps running
                // frames while a WWW downloads.
                coroutine.Request.Wait();
            }
            return _frame >= coroutine.ResumeFrame && Time.now >= coroutine.ResumeTime - 1e-6;
        }

        /// <summary>
        /// Runs the body up to its next yield: WaitForSeconds waits scaled time, a WWW its
        /// request, anything else a frame. A destroyed owner's coroutine ends.
        /// </summary>
        static void Step(Coroutine coroutine)
        {
            try
            {
                // Only destruction ends a coroutine here; Unity also stops it when the owner's
                // GameObject is deactivated.
                if (coroutine.Done || coroutine.Owner.destroyed || !coroutine.Routine.MoveNext())
                {
                    coroutine.Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                coroutine.Done = true;
                Print(e);
                return;
            }
            object current = coroutine.Routine.Current;
            coroutine.ResumeFrame = _frame + 1;
            coroutine.ResumeTime = current is WaitForSeconds ? Time.now + ((WaitForSeconds)current).Seconds : 0;
            coroutine.Request = current as WWW;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        E = 101
    }

    /// <summary>
    /// The host presses, moves and releases the pointer and presses keys; Down and Up hold for
    /// that one frame.
    /// </summary>
    public static class Input
    {
        static bool _held;
        static bool _down;
        static bool _up;
        static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return Keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Buttons other than 0 always read false here.
            return button == 0 && _down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _up;
        }

        public static void Press(Vector3 position)
        {
            mousePosition = position;
            _held = _down = true;
        }

        public static void Move(Vector3 position)
        {
            mousePosition = position;
        }

        public static void Release()
        {
            _up = _held;
            _held = false;
        }

        public static void PressKey(KeyCode key)
        {
            Keys.Add(key);
        }

        internal static void EndFrame()
        {
            _down = _up = false;
            Keys.Clear();
        }
    }

    public static class Time
    {
        internal static double now;
        public static float deltaTime;
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;

        public static float time { get { return (float)now; } }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// Missing keys give 0 or ""; every Set writes the whole key=value file that the host opened.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        static string _file;

        public static void Open(string file)
        {
            _file = file;
            Values.Clear();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file).Where(l => l.Contains('=')))
                {
                    Values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
            }
        }

        public static int GetInt(string key)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : 0;
        }

        public static string GetString(string key)
        {
            return HasKey(key) ? Values[key] : "";
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Unity instead keeps changes in memory until PlayerPrefs.Save or quit.
            File.WriteAllLines(_file, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// Load returns a prefab that the host registered under that name; prefabs are not in the scene.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static void Register(string path, GameObject prefab)
        {
            Player.Objects.RemoveAll(o => o.transform.IsUnder(prefab.transform));
            Player.Behaviours.RemoveAll(b => b.transform.IsUnder(prefab.transform));
            Prefabs[path] = prefab;
        }

        public static Object Load(string path)
        {
            return Prefabs.ContainsKey(path) ? Prefabs[path] : null;
        }

        /// <summary>
        /// Empty; Unity's version unloads assets that are no longer referenced and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Application
    {
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            // Only sets the flag the host reads; Unity's Quit closes the player.
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints; Unity opens the URL in the system browser.
            Player.Print("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Player.Print(message ?? "Null");
        }

        /// <summary>
        /// Draws nothing; in Unity the line shows in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    /// <summary>
    /// A real HTTP GET; System.Net.Http honours the http_proxy setting.
    /// </summary>
    public class WWW
    {
        readonly Task<string> _request;

        public WWW(string url)
        {
            _request = Get(url);
        }

        static async Task<string> Get(string url)
        {
            using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
            {
                return await client.GetStringAsync(url);
            }
        }

        internal void Wait()
        {
            ((IAsyncResult)_request).AsyncWaitHandle.WaitOne();
        }

        public string text
        {
            get { return _request.IsCompletedSuccessfully ? _request.Result : ""; }
        }

        /// <summary>
        /// Null on success or while the request runs, else the failure's message.
        /// </summary>
        public string error
        {
            get { return _request.IsFaulted || _request.IsCanceled ? _request.Exception?.GetBaseException().Message ?? "canceled" : null; }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
