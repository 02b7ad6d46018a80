// Stand-in for the Unity engine's player loop (not a Unity type): the registry of live objects,
// the life-cycle calls (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutines, Invoke,
// deferred Destroy, scene switches and the serialized-field copy that Instantiate makes. The host
// calls RunFrame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time a frame lasts.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> others = new List<Object>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferActivation;

        internal static void Register(Object o)
        {
            if (o is GameObject go)
                gameObjects.Add(go);
            else if (o is MonoBehaviour mb)
                behaviours.Add(mb);
        }

        /// <summary>Runs fn with Awake and OnEnable held back, then sends them to every active object made meanwhile.</summary>
        public static void Build(Action fn)
        {
            int first = gameObjects.Count;
            deferActivation++;
            try
            {
                fn();
            }
            finally
            {
                deferActivation--;
            }
            foreach (GameObject go in gameObjects.Skip(first).ToList())
                if (go && go.transform.parentTransform == null && go.activeInHierarchy)
                    Activate(go);
        }

        internal static void Activate(GameObject go)
        {
            if (deferActivation > 0)
                return;
            foreach (Component c in go.components.ToList())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy)
                    continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (mb.enabled && !mb.onEnableDone && go.activeInHierarchy)
                {
                    mb.onEnableDone = true;
                    Call(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            foreach (Transform child in go.transform.children.ToList())
                Deactivate(child.gameObject);
        }

        internal static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.onEnableDone)
            {
                mb.onEnableDone = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj)
                pendingDestroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                foreach (Transform child in go.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList())
                    DestroyComponent(c);
                if (go.transform.parentTransform != null)
                    go.transform.parentTransform.children.Remove(go.transform);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    Disable(mb);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.awoken)
                    Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static IEnumerable<T> FindObjects<T>(bool includeInactive)
        {
            foreach (GameObject go in gameObjects.ToList())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                    continue;
                if (go is T g)
                    yield return g;
                foreach (Component c in go.components.ToList())
                    if (!c.destroyed && c is T t)
                        yield return t;
            }
            if (includeInactive)
                foreach (Object o in others.ToList())
                    if (!o.destroyed && o is T t)
                        yield return t;
        }

        /// <summary>Calls a life-cycle message (a parameterless method of that name) if the script has one.</summary>
        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return null;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner)
                    co.done = true;
        }

        static void Step(Coroutine co)
        {
            co.lastStepFrame = Time.frameCount;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        co.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds ws)
                    co.resumeAt = Time.time + ws.seconds;
                else if (current is WaitForEndOfFrame)
                    co.endOfFrame = true;
                else if (current is Coroutine || current is AsyncOperation)
                    co.waitingFor = current;
                return;
            }
        }

        static bool Waiting(Coroutine co)
        {
            if (co.resumeAt > Time.time)
                return true;
            if (co.waitingFor is Coroutine other && !other.done)
                return true;
            if (co.waitingFor is AsyncOperation op && !op.isDone)
                return true;
            co.waitingFor = null;
            return false;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.endOfFrame != endOfFrame)
                    continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (!endOfFrame && (co.lastStepFrame == Time.frameCount || Waiting(co)))
                    continue;
                co.endOfFrame = false;
                Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add((owner, method, Time.time + delay));
        }

        /// <summary>One frame: Start, Update, Invoke, coroutines, deferred destroys and a pending scene switch.</summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            // Each frame advances game time by exactly FrameTime, unlike Unity, where deltaTime
            // follows the measured length of each frame.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;

            for (int pass = 0; pass < 8; pass++)
            {
                List<MonoBehaviour> toStart = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList();
                if (toStart.Count == 0)
                    break;
                foreach (MonoBehaviour mb in toStart)
                {
                    if (mb.started || !mb.isActiveAndEnabled)
                        continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine)
                        StartCoroutine(mb, routine);
                }
            }

            // Update is the only per-frame message sent here, so LateUpdate and FixedUpdate are
            // never called, unlike Unity, which calls LateUpdate after the Updates and FixedUpdate
            // on its physics step.
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (mb.started && mb.isActiveAndEnabled)
                    Call(mb, "Update");

            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.owner)
                    Call(invoke.owner, invoke.method);
            }

            RunCoroutines(false);
            RunCoroutines(true);

            foreach (var pending in pendingDestroys.Where(p => p.time <= Time.time).ToList())
            {
                pendingDestroys.Remove(pending);
                DestroyNow(pending.obj);
            }

            SceneManager.LoadPending();
            Input.EndFrame();
        }

        /// <summary>Destroys every object, persistent ones too, and clears the loop's state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.Where(g => g.transform.parentTransform == null).ToList())
                DestroyNow(go);
            gameObjects.Clear();
            others.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            invokes.Clear();
            QuitRequested = false;
            SceneManager.Reset();
            Input.Reset();
            Time.Reset();
        }

        /// <summary>Destroys the root objects that DontDestroyOnLoad did not keep.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in gameObjects.Where(g => g.transform.parentTransform == null && !g.persistent).ToList())
                DestroyNow(go);
            invokes.RemoveAll(i => !i.owner);
        }

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return Serializer.CloneAsset(original);
            Vector3 position = source.transform.position;
            Quaternion rotation = source.transform.rotation;
            return Clone(original, position, rotation);
        }

        internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            // When a clone is made inside another Build, its Awake and OnEnable wait until that
            // outer Build ends, unlike Unity's Instantiate, which sends them before it returns.
            Build(() =>
            {
                copy = CloneHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c)
                        Serializer.Copy(c, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = position;
                copy.transform.localRotation = rotation;
            });
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            Transform t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            GameObject copy = new GameObject(source.name, t);
            if (!source.activeSelf)
                copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = t;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(t, false);
            return copy;
        }
    }

    /// <summary>Unity's serialization rules as far as the scripts see them: which fields a copy carries, and that serialized lists and plain classes are never null.</summary>
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldsByType.TryGetValue(type, out FieldInfo[] found))
                return found;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return fieldsByType[type] = list.ToArray();
        }

        static bool IsPlainClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && type != typeof(string)
                && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Gives null serialized arrays, lists and plain [Serializable] classes an empty value.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Filling stops once depth passes 7, unlike Unity, whose serialization depth limit is
            // 10; CopyValue stops at the same depth.
            if (depth > 7)
                return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                    continue;
                Type type = f.FieldType;
                if (type.IsArray && type.GetArrayRank() == 1)
                    f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (IsList(type))
                    f.SetValue(target, Activator.CreateInstance(type));
                else if (IsPlainClass(type))
                {
                    object value = Activator.CreateInstance(type, true);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void Copy(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                if (CopyValue(f.GetValue(source), f.FieldType, map, depth, out object value))
                    f.SetValue(target, value);
        }

        static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null || value is string || type.IsValueType)
                return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object mapped))
                    copy = mapped;
                return true;
            }
            if (depth > 7)
                return false;
            // An element that is itself an array or list is copied here as well, unlike Unity,
            // which does not serialize nested arrays or lists.
            if (value is Array array)
            {
                if (array.Rank != 1)
                    return false;
                Array a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (CopyValue(array.GetValue(i), type.GetElementType(), map, depth + 1, out object item))
                        a.SetValue(item, i);
                copy = a;
                return true;
            }
            if (IsList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                Type itemType = type.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, itemType, map, depth + 1, out object c) ? c : null);
                copy = list;
                return true;
            }
            // The copy is built from the value's runtime type, so a field holding a subclass keeps
            // it, unlike Unity, which without SerializeReference serializes such a field by its
            // declared type.
            if (IsPlainClass(value.GetType()) || value.GetType().IsDefined(typeof(SerializableAttribute), false) && !value.GetType().IsGenericType)
            {
                object target = Activator.CreateInstance(value.GetType(), true);
                Copy(value, target, map, depth + 1);
                copy = target;
                return true;
            }
            return false;
        }

        internal static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Copy(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
