// Stand-in for the game engine (UnityEngine): the host's side, not part of the engine's API.
// A frame loop the host steps (one frame = one physics step of 0.02 s), scene loads by build index
// through builders the host registers, Instantiate and deferred Destroy, coroutines, Invoke timers,
// and the console "screen": one line, stamped with game time, for each change a player would see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static TextWriter Out = Console.Out;

        internal static List<GameObject> objects = new List<GameObject>();
        private static int frame;
        private static int sceneToLoad = -1;
        private static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static List<GameObject> toDestroy = new List<GameObject>();
        private static List<Routine> routines = new List<Routine>();
        private static List<Timer> timers = new List<Timer>();
        private static HashSet<(Collider, Rigidbody)> inside = new HashSet<(Collider, Rigidbody)>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resumeAt;
        }

        private class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float dueAt;
            public float repeatRate;
        }

        public static float time => frame * FrameTime;

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        // A prefab is a GameObject kept out of the scene, to be cloned by Instantiate.
        public static void MakePrefab(GameObject go) => go.prefab = true;

        // Empties the scene, the registered scenes and the XR devices, and sets the clock to 0.
        public static void Reset()
        {
            objects.Where(g => g.transform.parent == null).ToList().ForEach(Remove);
            objects.Clear();
            scenes.Clear();
            toDestroy.Clear();
            UnityEngine.XR.InputDevices.connected.Clear();
            sceneToLoad = -1;
            frame = 0;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Unlike Unity, every frame here lasts exactly FrameTime and runs exactly one FixedUpdate,
        /// always before Update. Game time is therefore the frame count times 0.02 s, whereas Unity
        /// may run no fixed step or several in one frame.
        /// </summary>
        public static void Step()
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
            {
                Wake(b);
            }
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            Running().ForEach(b => Call(b, "FixedUpdate"));
            Simulate();
            Running().ForEach(b => Call(b, "Update"));
            foreach (Routine r in routines.ToList().Where(r => r.owner.gameObject.IsLive && time >= r.resumeAt - 0.001f))
            {
                Advance(r);
            }
            foreach (Timer t in timers.ToList().Where(t => t.owner.gameObject.IsLive && time >= t.dueAt - 0.001f))
            {
                t.dueAt += t.repeatRate;
                if (t.repeatRate < 0)
                {
                    timers.Remove(t);
                }
                Call(t.owner, t.method);
            }
            EndFrame();
            frame++;
        }

        private static void EndFrame()
        {
            toDestroy.ToList().ForEach(Remove);
            toDestroy.Clear();
            if (sceneToLoad >= 0)
            {
                int index = sceneToLoad;
                sceneToLoad = -1;
                objects.Where(g => g.transform.parent == null && !g.persistent).ToList().ForEach(Remove);
                Show("scene " + index + " loaded");
                scenes[index]();
            }
        }

        internal static IEnumerable<T> Live<T>() => objects.Where(g => g.IsLive).SelectMany(g => g.components.OfType<T>()).ToList();

        private static List<MonoBehaviour> Running() => Live<MonoBehaviour>().Where(b => b.enabled && b.started).ToList();

        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.enabled)
                {
                    Call(b, "OnEnable");
                }
            }
        }

        private static void Disable(Component c)
        {
            if (c is MonoBehaviour b && b.awoken && b.enabled && b.gameObject.IsLive)
            {
                Call(b, "OnDisable");
            }
        }

        // Calls a method by name, as the engine calls its messages; false when there is none.
        internal static bool Call(Component c, string name, params object[] args)
        {
            if (!methods.TryGetValue((c.GetType(), name), out MethodInfo m))
            {
                for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                }
                methods[(c.GetType(), name)] = m;
            }
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            return m != null;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Advance(r);
        }

        // Runs a coroutine to its next yield: null and WaitForEndOfFrame wait for the next frame,
        // WaitForSeconds for that much game time.
        private static void Advance(Routine r)
        {
            if (!r.steps.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.resumeAt = time + (r.steps.Current is WaitForSeconds w ? w.seconds : FrameTime);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeatRate) =>
            timers.Add(new Timer { owner = owner, method = method, dueAt = time + delay, repeatRate = repeatRate });

        internal static void LoadScene(int buildIndex) => sceneToLoad = buildIndex;

        internal static void Destroy(GameObject obj) => toDestroy.Add(obj);

        private static void Remove(GameObject root)
        {
            foreach (GameObject go in root.Hierarchy().ToList())
            {
                go.components.ForEach(Disable);
                go.destroyed = true;
                objects.Remove(go);
                routines.RemoveAll(r => r.owner.gameObject == go);
                timers.RemoveAll(t => t.owner.gameObject == go);
                inside.RemoveWhere(p => p.Item1.gameObject == go || p.Item2.gameObject == go);
            }
            root.transform.parent = null;
        }

        // Clones a prefab with its children and components: public fields (and the stand-in's
        // own state) are copied, references to the prefab's own parts point at the clone's, and
        // the clone gets Awake and OnEnable at once.
        internal static GameObject Instantiate(GameObject original, Vector3? position, Quaternion? rotation)
        {
            Dictionary<object, object> clones = new Dictionary<object, object>();
            GameObject copy = CloneTree(original, clones);
            foreach (KeyValuePair<object, object> pair in clones.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Public fields of scripts are copied as they stand, so a List or
                        // Dictionary in a public field ends up shared by the prefab and its clone.
                        // Unity gives the clone its own copy of a serialized list and leaves
                        // non-serializable fields at their initializers. Unity also copies private
                        // fields marked SerializeField, which keep their defaults in this stub.
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || t.Assembly == typeof(Engine).Assembly))
                        {
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), clones));
                        }
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.position = position ?? original.transform.position;
            copy.transform.rotation = rotation ?? original.transform.rotation;
            copy.GetComponentsInChildren<MonoBehaviour>().ToList().ForEach(Wake);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> clones)
        {
            GameObject copy = new GameObject(original.name) { layer = original.layer };
            copy.activeSelf = original.activeSelf;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            clones[original] = copy;
            clones[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                Component component = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(component);
                clones[c] = component;
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, clones).transform.parent = copy.transform;
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<object, object> clones)
        {
            if (value is Object && clones.TryGetValue(value, out object clone))
            {
                return clone;
            }
            if (value is Delegate d)
            {
                return Delegate.Combine(d.GetInvocationList()
                    .Select(x => Delegate.CreateDelegate(x.GetType(), Remap(x.Target, clones), x.Method)).ToArray());
            }
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Remap(a.GetValue(i), clones), i);
                }
                return copy;
            }
            return value;
        }

        // Plain physics: non-kinematic bodies fall and move; a rigidbody's object that comes
        // inside an enabled trigger sends OnTriggerEnter to both objects.
        private static void Simulate()
        {
            List<Rigidbody> bodies = Live<Rigidbody>().ToList();
            foreach (Rigidbody rb in bodies.Where(b => !b.isKinematic))
            {
                if (rb.useGravity)
                {
                    rb.velocity += Physics.gravity * FrameTime;
                }
                rb.position += rb.velocity * FrameTime;
            }
            List<Collider> triggers = Live<Collider>().Where(c => c.enabled && c.isTrigger).ToList();
            inside.RemoveWhere(p => !triggers.Contains(p.Item1));
            foreach (Collider trigger in triggers)
            {
                // Only the body's position is tested against the trigger, whatever the size of its
                // own collider, and only OnTriggerEnter is sent. Unity also sends OnTriggerStay
                // and OnTriggerExit, while here solid colliders never block one another.
                foreach (Rigidbody rb in bodies.Where(b => b.gameObject != trigger.gameObject))
                {
                    Collider other = rb.GetComponent<Collider>();
                    if (other == null || !trigger.Contains(rb.position))
                    {
                        inside.Remove((trigger, rb));
                    }
                    else if (inside.Add((trigger, rb)))
                    {
                        trigger.gameObject.components.ToList().ForEach(c => Call(c, "OnTriggerEnter", other));
                        rb.gameObject.components.ToList().ForEach(c => Call(c, "OnTriggerEnter", trigger));
                    }
                }
            }
        }

        internal static void Show(string line) => Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,7:F2}] {1}", time, line));

        internal static void Show(GameObject go, string what) => Show(Path(go) + ": " + what);

        private static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
    }
}
