// Stand-in for Unity's player loop (host stand-in, see README.md): the scene's objects, Awake and
// Start, the frame phases, coroutines, SendMessage, Instantiate and Destroy (with OnDestroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool loading, inFrame;

        internal static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            loading = inFrame = false;
        }

        internal static IEnumerable<Component> Live() =>
            objects.Where(o => o.InScene && o.activeInHierarchy).SelectMany(o => o.components.ToArray()).Where(c => !c.destroyed).ToList();

        internal static IEnumerable<T> Live<T>() => Live().OfType<T>();

        static bool Runs(Component c) => !c.destroyed && c.gameObject.InScene && c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled);

        #region Messages

        static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out var found)) return found;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            return methods[(type, name, argCount)] = found;
        }

        static bool Call(Component c, string name, params object[] args)
        {
            var method = Find(c.GetType(), name, args.Length);
            if (method == null) return false;
            try
            {
                var result = method.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mono) StartCoroutine(mono, routine);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
        {
            var received = false;
            foreach (var c in go.components.ToArray().Where(c => !c.destroyed))
            {
                var withArg = Find(c.GetType(), name, 1);
                received |= withArg != null && (value == null || withArg.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                    ? Call(c, name, value)
                    : Call(c, name);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {name} has no receiver!");
        }

        #endregion

        #region Lifecycle

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = go;
            go.components.Add(component);
            return component;
        }

        internal static void Awaken(Component c)
        {
            if (loading || c.awoken || !c.gameObject.InScene || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Awaken(c);
            foreach (var child in Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToArray()) Wake(child.gameObject);
        }

        internal static void EndLoad()
        {
            loading = false;
            // The scene's serializer never leaves a serialized string, list or [Serializable] object null.
            foreach (var c in objects.SelectMany(o => o.components).Where(c => !c.awoken && c.GetType().Assembly != typeof(Object).Assembly))
                foreach (var f in Fields(c.GetType(), false).Where(f => f.GetValue(c) == null && !typeof(Object).IsAssignableFrom(f.FieldType)))
                    f.SetValue(c, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType, true));
            foreach (var go in objects.ToArray()) Wake(go);
        }

        static void RunStarts()
        {
            foreach (var c in Live().Where(c => !c.started && Runs(c)))
            {
                c.started = true;
                Call(c, "Start");
            }
        }

        static void Phase(string name)
        {
            foreach (var c in Live().Where(c => c.started && Runs(c))) Call(c, name);
        }

        internal static void Frame(float deltaTime)
        {
            inFrame = true;
            Time.time += deltaTime;
            RunStarts();
            // FixedUpdate and the physics step run exactly once per frame with fixedDeltaTime,
            // whatever deltaTime is. Unity runs them zero or more times per frame to keep pace
            // with elapsed time.
            Time.deltaTime = Time.fixedDeltaTime;
            Phase("FixedUpdate");
            Physics.Step(Time.fixedDeltaTime);
            Time.deltaTime = deltaTime;
            RunStarts();
            Phase("Update");
            StepCoroutines();
            foreach (var constraint in Live<Animations.ParentConstraint>()) constraint.Evaluate();
            Phase("LateUpdate");
            inFrame = false;
            foreach (var obj in pendingDestroy.ToArray()) DestroyNow(obj);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            Step(coroutine);
            if (!coroutine.done) coroutines.Add(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            while (coroutine.stack.Count > 0)
            {
                var top = coroutine.stack.Peek();
                if (!top.MoveNext())
                {
                    coroutine.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (!other.done) { coroutine.waitFor = other; return; }
                        continue;
                    // Any other yielded value, including WaitForSeconds, WaitForFixedUpdate and
                    // WaitForEndOfFrame, resumes at the next coroutine step one frame later. Unity
                    // instead honours the wait each such instruction describes.
                    default:
                        return;
                }
            }
            coroutine.done = true;
        }

        static void StepCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.done) continue;
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) { coroutine.done = true; continue; }
                if (coroutine.waitFor != null && !coroutine.waitFor.done) continue;
                coroutine.waitFor = null;
                Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines.Where(c => c.owner == owner)) coroutine.done = true;
        }

        /// <summary>Stops the coroutines of behaviours whose object is no longer active.</summary>
        internal static void StopInactiveCoroutines()
        {
            foreach (var coroutine in coroutines.Where(c => !c.owner.gameObject.activeInHierarchy)) coroutine.done = true;
        }

        #endregion

        #region Instantiate and Destroy

        internal static T Instantiate<T>(T original, Transform parent, bool keepWorldPose) where T : Object
        {
            var source = original is Component component ? component.gameObject : original as GameObject;
            // Unity can instantiate any Object, a ScriptableObject included. This stub copies only
            // game objects and components and throws for anything else.
            if (source is null) throw new ArgumentException("Only game objects and components can be instantiated here");
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source.transform, map);
            copy.gameObject.name = source.name + "(Clone)";
            if (keepWorldPose)
            {
                copy.localPosition = source.transform.position;
                copy.localRotation = source.transform.rotation;
            }
            foreach (var pair in map.Where(p => p.Key is Component).ToArray())
            {
                CopyFields(pair.Key, pair.Value, map, pair.Key.GetType().Assembly == typeof(Object).Assembly);
                if (pair.Key is Behaviour behaviour) ((Behaviour)pair.Value).enabled = behaviour.enabled;
            }
            if (parent != null) copy.SetParent(parent, false);
            Wake(copy.gameObject);
            return (T)map[original];
        }

        static Transform CopyTree(Transform original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.gameObject.name);
            if (!original.gameObject.activeSelf) go.SetActive(false);
            map[original.gameObject] = go;
            map[original] = go.transform;
            go.transform.localPosition = original.localPosition;
            go.transform.localRotation = original.localRotation;
            go.transform.localScale = original.localScale;
            foreach (var c in original.gameObject.components.Where(c => c is not Transform && !c.destroyed))
                map[c] = CreateComponent(go, c.GetType());
            for (var i = 0; i < original.childCount; i++)
                CopyTree(original.GetChild(i), map).SetParent(go.transform, false);
            return go.transform;
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (all || (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                        yield return f;
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract) return false;
            return t.Assembly == typeof(Object).Assembly && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
        {
            foreach (var f in Fields(from.GetType(), all)) f.SetValue(to, CopyValue(f.GetValue(from), map, all));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, bool all)
        {
            switch (value)
            {
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string: return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, all), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map, all));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, all || type.Assembly == typeof(Object).Assembly);
            return copy;
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null) return;
            // Inside a frame the object is removed after LateUpdate, much as Unity delays Destroy
            // to the end of the frame's update loop. Outside a frame it is removed at once.
            if (inFrame) pendingDestroy.Add(obj);
            else DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                for (var i = go.transform.childCount - 1; i >= 0; i--) DestroyNow(go.transform.GetChild(i).gameObject);
                foreach (var component in go.components.Where(c => c.awoken && !c.destroyed).ToArray()) Call(component, "OnDestroy");
                go.transform.SetParent(null, true);
                foreach (var c in go.components) c.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
            foreach (var coroutine in coroutines.Where(c => c.owner.destroyed)) coroutine.done = true;
        }

        #endregion
    }
}
