// Stand-in for the Unity engine (UnityEngine): the player loop. Messages, coroutines, Invoke,
// frames and game time, and the host's calls that Unity itself would make (Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side: what Unity does around the game's scripts.</summary>
    public static class Host
    {
        /// <summary>Drops the loaded scene: every object is destroyed, game time starts at 0.</summary>
        public static void NewScene()
        {
            // Objects go without OnDisable or OnDestroy, since DestroyTree sends neither, unlike
            // Unity, which calls both when a scene is unloaded.
            foreach (GameObject go in Scene.all.Where(g => g.transform.parent == null).ToList()) Scene.DestroyTree(go);
            Scene.coroutines.Clear();
            Scene.invokes.Clear();
            Physics.contacts.Clear();
            Time.now = 0;
            Time.frameCount = 0;
            Input.EndFrame();
        }

        /// <summary>Runs one frame of Time.deltaTime.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.now += Time.deltaTime;
            // Physics runs once per frame on Time.deltaTime and no FixedUpdate or LateUpdate is
            // sent, unlike Unity, which steps physics on a fixed timestep and has a late update
            // pass.
            Physics.Step();
            List<MonoBehaviour> list = Scene.Behaviours().ToList();
            foreach (MonoBehaviour mb in list.Where(m => !m.started && Scene.Runs(m)))
            {
                mb.started = true;
                Scene.Send(mb, "Start");
            }
            foreach (MonoBehaviour mb in list.Where(m => m.started && Scene.Runs(m)))
                Scene.Send(mb, "Update");
            Scene.RunInvokes();
            Scene.RunCoroutines();
            Input.EndFrame();
        }

        /// <summary>Runs frames for that many seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / Time.deltaTime); i < n; i++) Frame();
        }

        /// <summary>Holds a key down for the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        /// <summary>Sets an input axis until it is set again.</summary>
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;

        /// <summary>A touch for the next frame.</summary>
        public static void Touch(TouchPhase phase, Vector2 position) => Input.touches.Add(new Touch { phase = phase, position = position });

        /// <summary>Quits the application: OnApplicationQuit for every script, PlayerPrefs written.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Scene.Behaviours().ToList()) Scene.Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string name, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Objects() => all.Where(g => g.InScene);
        internal static IEnumerable<MonoBehaviour> Behaviours() => Objects().SelectMany(g => g.components.OfType<MonoBehaviour>());
        internal static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.InScene && mb.gameObject.activeInHierarchy;

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message on one script, private methods included; an exception is logged.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = Method(mb.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Send(mb, message, arg);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awake)
            {
                mb.awake = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Transform t in Reached(go.transform, true).ToList())
                foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) Wake(mb);
                    else
                    {
                        if (mb.awake && mb.enabled) Send(mb, "OnDisable");
                        StopAll(mb);
                    }
                }
        }

        static IEnumerable<Transform> Reached(Transform t, bool root) =>
            !root && !t.gameObject.activeSelf ? Enumerable.Empty<Transform>() : new[] { t }.Concat(t.children.SelectMany(c => Reached(c, false)));

        internal static void DestroyTree(GameObject go)
        {
            go.transform.parent = null;
            foreach (Transform t in GameObject.Tree(go.transform).ToList())
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (c is MonoBehaviour mb) StopAll(mb);
                    c.destroyed = true;
                }
                t.gameObject.destroyed = true;
                all.Remove(t.gameObject);
            }
        }

        internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            GameObject root = CopyTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            root.transform.position = position;
            root.transform.rotation = rotation;
            foreach (Transform t in GameObject.Tree(root.transform).Where(t => t.gameObject.activeInHierarchy).ToList())
                foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Wake(mb);
            return root;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children.ToList())
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>Copies what Unity serializes: a script's public and [SerializeField] fields; all of
        /// an engine component's state. References into the copied tree point to the copies.</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Scene).Assembly;
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly) continue;
                    // Any public field is copied whatever its type, where Unity copies only fields
                    // of serializable types.
                    if (engine || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, Map(f.GetValue(from), map));
                }
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            // Other reference objects, such as instances of a [Serializable] class, are shared by
            // the clone here, while Unity gives the clone its own copy.
            return value;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
                return;
            }
            c.resumeFrame = Time.frameCount + 1;
            c.waitStart = Time.timeSinceLevelLoad;
            // Any yield other than WaitForSeconds, such as a nested Coroutine or WaitUntil,
            // resumes on the next frame, unlike Unity, which waits for the coroutine to end or the
            // condition to hold.
            c.wait = c.routine.Current is WaitForSeconds w ? w.seconds : 0;
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && Time.frameCount >= c.resumeFrame && Time.timeSinceLevelLoad - c.waitStart >= c.wait)
                    Step(c);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && which(c))) c.done = true;
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        internal static void RunInvokes()
        {
            foreach (var call in invokes.Where(i => Time.now >= i.time - 1e-4).ToList())
            {
                invokes.Remove(call);
                if (!call.owner.destroyed) Send(call.owner, call.name);
            }
        }
    }
}
