// Stand-in for the Unity engine: the frame loop, scenes, coroutines, destruction, messages and the plain 2D physics.
// Engine is the stand-in's own face to the host program: it registers scenes, starts one and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances exactly this much, times timeScale, unlike Unity, where deltaTime
        /// follows the real time a frame took.
        /// </summary>
        public const float FrameTime = 0.02f;
        static int frameCount;
        public static bool quit { get; internal set; }

        static readonly Dictionary<string, (string name, Action setup)> scenes = new Dictionary<string, (string, Action)>(StringComparer.OrdinalIgnoreCase);
        internal static List<GameObject> roots = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(Object target, float time)> doomed = new List<(Object, float)>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        internal static string activeScene, pendingScene;
        static bool loading;

        public static void RegisterScene(string name, Action setup) => scenes[name] = (name, setup);

        // Drops every object, the kept ones too, and opens the scene.
        public static void Start(string scene)
        {
            contacts.Clear();
            foreach (var root in roots.ToList()) DestroyNow(root);
            coroutines.Clear(); doomed.Clear();
            Input.Clear();
            Time.timeScale = 1; Time.time = Time.deltaTime = 0;
            frameCount = 0; quit = false; pendingScene = null;
            Load(scene);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !quit; i--) Frame();
        }

        public static void Frame()
        {
            if (pendingScene != null) Load(pendingScene);
            Input.NextFrame();
            frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.started && Alive(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            if (Time.timeScale > 0) Physics(Time.deltaTime);
            // Only Awake, Start, Update, coroutines and the 2D contact messages are sent;
            // FixedUpdate, LateUpdate, OnEnable and OnDisable never run, unlike Unity, and physics
            // steps once per frame instead of at a fixed rate.
            foreach (var b in behaviours.Where(b => b.started && Alive(b))) Send(b, "Update");
            foreach (var c in coroutines.ToList())
                if (!c.done && c.frame <= frameCount && Time.time >= c.time) Step(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var d in doomed.ToList().Where(d => d.time <= Time.time))
            {
                doomed.Remove(d);
                DestroyNow(d.target);
            }
        }

        static bool Alive(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static void Load(string scene)
        {
            pendingScene = null;
            if (!scenes.TryGetValue(scene, out var entry))
            {
                Debug.LogError($"Scene '{scene}' couldn't be loaded: it is not registered.");
                return;
            }
            foreach (var root in roots.Where(r => !r.persistent).ToList()) DestroyNow(root);
            activeScene = entry.name;
            loading = true;
            try { entry.setup(); } finally { loading = false; }
            foreach (var root in roots.ToList()) Wake(root);
        }

        public static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(Tree);

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static GameObject Root(GameObject g) => g.transform.parent is null ? g : Root(g.transform.parent.gameObject);

        // Takes the object out of the scene: not updated, not found, no physics, until instantiated.
        public static GameObject Prefab(GameObject g)
        {
            roots.Remove(g);
            return g;
        }

        // Awake comes when an object is first active in a loaded scene.
        internal static void Wake(GameObject g)
        {
            if (loading || !roots.Contains(Root(g))) return;
            foreach (var b in Tree(g).Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (b.awoken) continue;
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        // Calls the named method, private ones too, on every script of the object, as Unity's messages do.
        public static void SendMessage(GameObject g, string method, params object[] args)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            // A method that no script has is skipped without a word, unlike Unity's SendMessage,
            // which by default logs an error when there is no receiver.
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, method, args);
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, name, args.Length), out var m))
            {
                for (var t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= args.Length);
                methods[(type, name, args.Length)] = m;
            }
            if (m == null) return;
            var pars = m.GetParameters();
            try { m.Invoke(b, pars.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray()); }
            catch (TargetInvocationException e) { Debug.LogError($"{e.InnerException.GetType().Name} in {type.Name}.{name}: {e.InnerException.Message}"); }
        }

        static object Convert(object value, Type type) => value is IConvertible && !type.IsInstanceOfType(value) ? System.Convert.ChangeType(value, type) : value;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs to the next yield: null waits a frame, WaitForSeconds that much scaled time.
        static void Step(Coroutine c)
        {
            // A coroutine ends only when its owner is destroyed; deactivating the object leaves it
            // running, unlike Unity, which stops the coroutines of a deactivated object.
            if (c.owner.destroyed) { c.done = true; return; }
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogError($"{e.GetType().Name} in a coroutine of {c.owner.GetType().Name}: {e.Message}");
                return;
            }
            c.frame = frameCount + 1;
            c.time = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void Destroy(Object target, float t) => doomed.Add((target, Time.time + t));

        static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            if (target is GameObject g)
            {
                foreach (Transform child in g.transform) DestroyNow(child.gameObject);
                foreach (var pair in contacts.Where(p => p.Item1.gameObject == g || p.Item2.gameObject == g).ToList())
                {
                    contacts.Remove(pair);
                    Notify(pair, "Exit");
                }
                foreach (var c in g.components) c.destroyed = true;
                if (g.transform.parent is null) roots.Remove(g); else g.transform.parent.children.Remove(g.transform);
            }
            else if (target is Component c) c.gameObject.components.Remove(c);
            // No OnDestroy message is sent, unlike Unity, which calls OnDestroy on the scripts of
            // a destroyed object.
            target.destroyed = true;
        }

        // Clones the object with its children and components; references into the original point at the clone's own parts.
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (var g in Tree(original))
            {
                map[g] = g.Copy();
                foreach (var c in g.components) map[c] = c.Copy();
            }
            foreach (var copy in map.Values) Remap(copy, map);
            var clone = (GameObject)map[original];
            foreach (var b in map.Values.OfType<MonoBehaviour>()) b.awoken = b.started = false;
            clone.name += "(Clone)";
            clone.persistent = false;
            clone.transform.parent = null;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Wake(clone);
            return clone;
        }

        static void Remap(object copy, Dictionary<object, object> map)
        {
            for (var t = copy.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(copy);
                    if (value is null) continue;
                    if (map.TryGetValue(value, out var mapped)) f.SetValue(copy, mapped);
                    else if (value is Array || value is IList && f.FieldType.IsGenericType)
                    {
                        var list = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType(), value);
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] != null && map.TryGetValue(list[i], out var m)) list[i] = m;
                        f.SetValue(copy, list);
                    }
                }
        }

        static readonly Vector2 gravity = new Vector2(0, -9.81f);

        // Bodies move; a body in a solid collider without a body is set back on its top; contacts begin and end.
        static void Physics(float dt)
        {
            var live = SceneObjects().Where(g => g.activeInHierarchy).ToList();
            var colliders = live.SelectMany(g => g.components.OfType<Collider2D>()).ToList();
            var ground = colliders.Where(c => !c.isTrigger && c.attachedRigidbody is null).Select(c => c.Box()).ToList();
            foreach (var rb in live.SelectMany(g => g.components.OfType<Rigidbody2D>()))
            {
                rb.velocity = (rb.velocity + gravity * rb.gravityScale * dt) * (1 / (1 + rb.drag * dt));
                rb.transform.position += (Vector3)(rb.velocity * dt);
                var own = rb.GetComponent<Collider2D>();
                if (own is null || own.isTrigger) continue;
                foreach (var (fmin, fmax) in ground)
                {
                    var (min, max) = own.Box();
                    if (min.x < fmax.x && max.x > fmin.x && min.y < fmax.y && max.y > fmin.y)
                    {
                        // A body overlapping a solid box without a body is always lifted onto that
                        // box's top, whichever side it came from, and bodies never push each
                        // other, unlike Unity's solver, which separates any pair of solid
                        // colliders.
                        rb.transform.position += new Vector3(0, fmax.y - min.y, 0);
                        if (rb.velocity.y < 0) rb.velocity = new Vector2(rb.velocity.x, 0);
                    }
                }
            }
            const float touch = 1e-4f;
            var now = new HashSet<(Collider2D, Collider2D)>();
            var shapes = colliders.Select(c => (collider: c, body: c.attachedRigidbody, box: c.Box())).ToList();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    var (a, ra, (amin, amax)) = shapes[i];
                    var (b, rb, (bmin, bmax)) = shapes[j];
                    if (ra is null && rb is null || ra == rb) continue;
                    if (amin.x <= bmax.x + touch && amax.x >= bmin.x - touch && amin.y <= bmax.y + touch && amax.y >= bmin.y - touch)
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList()) Notify(pair, "Exit");
            var entered = now.Where(p => !contacts.Contains(p)).ToList();
            contacts = now;
            foreach (var pair in entered) Notify(pair, "Enter");
        }

        static void Notify((Collider2D a, Collider2D b) pair, string phase)
        {
            if (pair.a.isTrigger || pair.b.isTrigger)
            {
                SendMessage(pair.a.gameObject, "OnTrigger" + phase + "2D", pair.b);
                SendMessage(pair.b.gameObject, "OnTrigger" + phase + "2D", pair.a);
            }
            else
            {
                SendMessage(pair.a.gameObject, "OnCollision" + phase + "2D", new Collision2D(pair.b.gameObject));
                SendMessage(pair.b.gameObject, "OnCollision" + phase + "2D", new Collision2D(pair.a.gameObject));
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode { None = 0, Escape = 27, A = 97, D = 100, P = 112, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => GetKey(Key(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Key(name));
        static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

        // The host's side: a key pressed or released now is down or up for the next frame.
        public static void Press(KeyCode key) { if (held.Add(key)) pressed.Add(key); }
        public static void Release(KeyCode key) { if (held.Remove(key)) released.Add(key); }

        internal static void NextFrame()
        {
            (down, pressed) = (pressed, down);
            (up, released) = (released, up);
            pressed.Clear(); released.Clear();
        }

        internal static void Clear()
        {
            foreach (var set in new[] { held, down, up, pressed, released }) set.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static void Quit()
        {
            Console.WriteLine("application: quit");
            Engine.quit = true;
        }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Bubble" };
        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Takes effect at the start of the next frame.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
