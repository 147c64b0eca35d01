// Stand-in for the Unity engine's player loop. Not the engine: it keeps the scene's objects, sends
// the messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy)
// by name, runs coroutines, Invoke, the plain physics and the tweens, and loads scenes. The host
// (the player program) calls Build, Step, Press and Touch; nothing here runs by the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        internal int frame;
        internal float resumeAt;
        internal Func<bool> until;
    }

    public static class Engine
    {
        internal class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        private static readonly List<(Object target, float at)> doomed = new List<(Object, float)>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static string sceneToLoad;
        private static bool building;
        private static double clock;
        private static double fixedClock;
        internal static int frame;

        /// <summary>Set by Application.Quit; the host ends when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> Roots => roots.Where(r => !r.destroyed).ToList();

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Runs build with the messages held back, then wakes what it made, as a scene load does.</summary>
        public static void Build(Action build)
        {
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject root in roots.ToArray())
            {
                Activate(root);
            }
        }

        public static void LoadScene(string name)
        {
            sceneToLoad = name;
        }

        /// <summary>
        /// One frame: Start, fixed steps with physics, the host's input (taps, clicks, contacts),
        /// Update, Invoke, coroutines, tweens, LateUpdate, then the end of the frame.
        /// </summary>
        public static void Step(float dt, Action input = null)
        {
            frame++;
            clock += dt;
            Time.time = (float)clock;
            RunStarts();
            // Fixed steps run with no cap until they catch up with game time, unlike Unity, where
            // Time.maximumDeltaTime limits the catch-up after a long frame.
            while (fixedClock + Time.fixedDeltaTime <= clock + 1e-6)
            {
                fixedClock += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            try
            {
                input?.Invoke();
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException ? e.InnerException : e);
            }
            Send("Update");
            foreach (Pending due in invokes.Where(i => i.at <= Time.time + 1e-4f).OrderBy(i => i.at).ToList())
            {
                if (invokes.Remove(due) && !due.owner.destroyed)
                {
                    Call(due.owner, due.method);
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.frame < frame && Ready(c))
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Step(dt);
            Send("LateUpdate");
            EndFrame();
            Input.Clear();
        }

        public static void Press(KeyCode key)
        {
            Input.keys.Add(key);
        }

        public static void ReleaseMouse()
        {
            Input.mouseUp = true;
        }

        /// <summary>
        /// A contact between a ball and another object: trigger messages when the other's collider
        /// is a trigger, else collision messages; the other object hears first.
        /// </summary>
        public static void Touch(GameObject ball, GameObject other, bool enter)
        {
            // Neither object needs a Rigidbody, and only the other's collider is checked for being
            // enabled, unlike Unity, where a contact needs a Rigidbody and enabled colliders on
            // both sides.
            Collider otherCollider = other.GetComponent<Collider>();
            if (otherCollider != null && !otherCollider.enabled)
            {
                return;
            }
            if (otherCollider != null && otherCollider.isTrigger)
            {
                string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
                SendTo(other, message, ball.GetComponent<Collider>());
                SendTo(ball, message, otherCollider);
            }
            else
            {
                string message = enter ? "OnCollisionEnter" : "OnCollisionExit";
                SendTo(other, message, new Collision(ball));
                SendTo(ball, message, new Collision(other));
            }
        }

        private static void SendTo(GameObject go, string message, object argument)
        {
            if (go.activeInHierarchy)
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    Call(b, message, argument);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            roots.Add(go);
        }

        internal static void Unlink(Transform t)
        {
            if (t.parentTransform != null)
            {
                t.parentTransform.children.Remove(t);
            }
            else
            {
                roots.Remove(t.gameObject);
            }
        }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour b && component.gameObject.inScene)
            {
                behaviours.Add(b);
                if (!building && b.gameObject.activeInHierarchy)
                {
                    Wake(b);
                }
            }
        }

        /// <summary>Takes an object and its children out of the scene: an asset sends no messages.</summary>
        internal static void MakeAsset(GameObject go)
        {
            go.inScene = false;
            objects.Remove(go);
            roots.Remove(go);
            behaviours.RemoveAll(b => b.gameObject == go);
            foreach (Transform child in go.transform.children)
            {
                MakeAsset(child.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.inScene && !building && was != go.activeInHierarchy)
            {
                if (was)
                {
                    Deactivate(go);
                }
                else
                {
                    Activate(go);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour b && b.gameObject.inScene && !building && b.gameObject.activeInHierarchy)
            {
                if (b.enabled)
                {
                    Wake(b);
                }
                else
                {
                    Disable(b);
                }
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.live && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.live = true;
                Call(b, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Call(b, "OnDisable");
            }
        }

        private static List<GameObject> Tree(GameObject go)
        {
            List<GameObject> all = new List<GameObject> { go };
            foreach (Transform child in go.transform.children.ToArray())
            {
                all.AddRange(Tree(child.gameObject));
            }
            return all;
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject node in Tree(go))
            {
                foreach (MonoBehaviour b in node.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (node.activeInHierarchy && !b.destroyed)
                    {
                        Wake(b);
                    }
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject node in Tree(go))
            {
                if (node.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in node.components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        coroutines.ForEach(r => r.done |= r.owner == b);
                        Disable(b);
                    }
                    else if (c is Rigidbody body)
                    {
                        body.Stop();
                    }
                    else if (c is Rigidbody2D body2D)
                    {
                        body2D.velocity = Vector2.zero;
                    }
                }
            }
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target != null)
            {
                doomed.Add((target, Time.time + delay));
            }
        }

        private static void EndFrame()
        {
            foreach (var entry in doomed.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                doomed.Remove(entry);
                DestroyNow(entry.target);
            }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject root in roots.Where(r => !r.keep).ToList())
                {
                    DestroyNow(root);
                }
                Debug.Log("scene " + name);
                Build(scenes[name]);
            }
        }

        private static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is Component component && !(target is Transform))
            {
                if (component is MonoBehaviour b)
                {
                    // Destroying only a script leaves its coroutines running here, unlike Unity,
                    // which stops them with it.
                    Disable(b);
                    if (b.awoken)
                    {
                        Call(b, "OnDestroy");
                    }
                    behaviours.Remove(b);
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            GameObject go = target is Transform t ? t.gameObject : (GameObject)target;
            List<GameObject> tree = Tree(go);
            if (go.activeInHierarchy)
            {
                go.SetActive(false);
            }
            foreach (GameObject node in tree)
            {
                foreach (Component c in node.components)
                {
                    if (c is MonoBehaviour b && b.awoken)
                    {
                        Call(b, "OnDestroy");
                    }
                    c.destroyed = true;
                }
                node.destroyed = true;
                objects.Remove(node);
                behaviours.RemoveAll(b => b.gameObject == node);
            }
            Unlink(go.transform);
        }

        private static void RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> waiting = behaviours.Where(b => b.live && !b.started).ToList();
                if (waiting.Count == 0)
                {
                    return;
                }
                foreach (MonoBehaviour b in waiting)
                {
                    if (b.live && !b.started)
                    {
                        b.started = true;
                        Call(b, "Start");
                    }
                }
            }
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.live && b.started)
                {
                    Call(b, message);
                }
            }
        }

        /// <summary>Calls a method by name, whatever its access, as the engine calls its messages.</summary>
        internal static object Call(MonoBehaviour target, string name, params object[] args)
        {
            // Methods are matched by name and parameter count only, so an OnCollisionEnter or
            // OnTriggerEnter declared without its argument is never called here, which Unity
            // allows.
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        /// <summary>Prints an exception as the engine's console shows it, and goes on.</summary>
        public static void Report(Exception e)
        {
            Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        private static MethodInfo Find(Type type, string name, int count)
        {
            if (!methods.TryGetValue((type, name, count), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count);
                }
                methods[(type, name, count)] = found;
            }
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return c;
            }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            coroutines.ForEach(c => c.done |= c.owner == owner && c.name == name);
        }

        private static bool Ready(Coroutine c)
        {
            return c.until != null ? c.until() : Time.time >= c.resumeAt - 1e-4f;
        }

        private static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            object wait = c.routine.Current;
            c.frame = frame;
            c.until = null;
            c.resumeAt = 0;
            // Any other yielded value, such as a Coroutine, an IEnumerator, WaitForEndOfFrame or
            // WaitForFixedUpdate, waits only one frame here. Unity waits for the nested routine to
            // finish, for the end of the frame or for the next fixed step.
            if (wait is WaitForSeconds seconds)
            {
                c.resumeAt = Time.time + seconds.seconds;
            }
            else if (wait is WaitForSecondsRealtime realtime)
            {
                // WaitForSecondsRealtime waits on game time here, unlike Unity, which counts
                // unscaled real time.
                c.resumeAt = Time.time + realtime.seconds;
            }
            else if (wait is WaitUntil until)
            {
                c.until = until.predicate;
            }
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = Copy(source, map);
            building = wasBuilding;
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            if (!building && copy.activeInHierarchy)
            {
                Activate(copy);
            }
            return map[original];
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                Added(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            return copy;
        }

        /// <summary>
        /// Copies the serialized fields: all of the engine's own, and of the game's scripts those
        /// that are public or marked [SerializeField]. References into the copied hierarchy point
        /// at the copies.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value is Events.UnityEventBase)
            {
                // The copy gets a new empty event, so listeners held in the original's event are
                // lost, unlike Unity, which copies persistent listeners.
                return Activator.CreateInstance(value.GetType());
            }
            // Other values, including objects of [Serializable] plain classes, are shared with the
            // original by reference here, while Unity's Instantiate copies such fields by value.
            return value;
        }
    }
}
