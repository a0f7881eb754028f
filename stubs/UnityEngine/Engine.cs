// Stand-in for the UnityEngine engine loop (not rebuilt). Stand-in only: used by the host and tests
// to register scene builders and assets, load scenes and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a scene frame by frame for the host and tests. Frame advances Time, calls Start on
    /// behaviours not yet started and Update on running ones, resumes due coroutines, destroys
    /// queued objects, clears one-frame input and then loads any scene requested by
    /// Application.LoadLevel. Objects made inside a scene or asset builder get Awake and OnEnable
    /// only after the builder returns, and asset templates are taken out of the scene so they never
    /// run.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        // Not null while a scene builder or an asset builder runs: Awake and OnEnable wait for it.
        static List<GameObject> building;
        static string pendingScene;
        static int frameCount;

        public static string loadedScene { get; private set; }
        public static bool quitRequested;

        public static IEnumerable<GameObject> SceneObjects => scene.ToList();

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        // The template is kept outside every scene, never updated, and survives scene loads.
        public static void RegisterAsset(string name, Func<GameObject> builder)
        {
            var created = Build(() => assets[name] = builder());
            scene.RemoveAll(created.Contains);
        }

        internal static void LoadLevel(string name) => pendingScene = name;

        // Runs one frame of the given seconds.
        public static void Frame(float seconds)
        {
            frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            var live = scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in live.Where(b => !b.started && Runs(b)))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in live.Where(b => b.started && Runs(b)))
            {
                Call(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutine.frame < frameCount && Time.time >= coroutine.until)
                {
                    Step(coroutine);
                }
            }
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                list.ForEach(DestroyNow);
            }
            Input.EndFrame();
            if (pendingScene != null)
            {
                LoadPendingScene();
            }
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var root in scene.Where(g => g.transform.parent is null).ToList())
            {
                DestroyNow(root);
            }
            coroutines.Clear();
            loadedScene = name;
            foreach (var go in Build(builders[name]))
            {
                Wake(go);
            }
        }

        static List<GameObject> Build(Action builder)
        {
            var outer = building;
            building = new List<GameObject>();
            var created = building;
            try
            {
                builder();
            }
            finally
            {
                building = outer;
                outer?.AddRange(created);
            }
            return created;
        }

        static bool Runs(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        internal static void Created(GameObject go)
        {
            scene.Add(go);
            building?.Add(go);
        }

        internal static Component Attach(GameObject go, Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = go;
            go.components.Add(component);
            return component;
        }

        // Awake (once) then OnEnable, for an object that is or becomes active outside a builder.
        internal static void Wake(GameObject go, Component only = null)
        {
            if (building != null || !go.activeInHierarchy || go.destroyed)
            {
                return;
            }
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().Where(b => only == null || b == only).ToList())
            {
                if (behaviour.awoken)
                {
                    continue;
                }
                behaviour.awoken = true;
                Call(behaviour, "Awake");
                if (behaviour.enabled && !behaviour.destroyed)
                {
                    Call(behaviour, "OnEnable");
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool nowActive = go.activeInHierarchy;
            if (building != null || wasActive == nowActive)
            {
                return;
            }
            foreach (var child in Subtree(go).ToList())
            {
                foreach (var behaviour in child.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive && !behaviour.awoken)
                    {
                        Wake(child, behaviour);
                    }
                    else if (behaviour.awoken && behaviour.enabled)
                    {
                        Call(behaviour, nowActive ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        static IEnumerable<GameObject> Subtree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.Where(c => c.gameObject.active).SelectMany(c => Subtree(c.gameObject)));

        // Calls a method of that name, any access level, declared on the type or a base type.
        internal static void Call(object target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            // DoNotWrapExceptions lets an exception thrown by Start, Update or another callback
            // leave Frame unwrapped and skip the rest of that frame, whereas Unity logs it and
            // goes on with the other behaviours.
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            coroutine.frame = frameCount;
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            // Any other yielded value, a nested Coroutine included, resumes the routine on the
            // next frame; Unity waits for a yielded coroutine to finish.
            coroutine.until = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null) && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                go.components.ForEach(DestroyNow);
                go.transform.parent = null;
                scene.Remove(go);
            }
            else if (obj is MonoBehaviour behaviour && behaviour.awoken)
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, "OnDisable");
                }
                Call(behaviour, "OnDestroy");
            }
            obj.destroyed = true;
        }

        // Clones a game object's hierarchy (or a component's), copying component fields and lists
        // and re-pointing references into the cloned hierarchy. Delegates and [NonSerialized] fields
        // are not copied.
        internal static Object Clone(Object original)
        {
            var root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var created = Build(() => CloneTree(root, null, map));
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every field not marked NonSerialized is copied, private fields and
                        // property backing fields included, while Unity's Instantiate copies only
                        // serialized fields.
                        if (!field.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                        {
                            field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                        }
                    }
                }
            }
            ((GameObject)map[root]).transform.position = root.transform.position;
            created.ForEach(go => Wake(go));
            return map[original];
        }

        static void CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = Attach(go, component.GetType());
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            if (value is IList list && (value is Array || value.GetType().IsGenericType))
            {
                var copy = value is Array array ? Array.CreateInstance(array.GetType().GetElementType(), array.Length) : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                {
                    if (copy is Array)
                    {
                        copy[i] = Remap(list[i], map);
                    }
                    else
                    {
                        copy.Add(Remap(list[i], map));
                    }
                }
                return copy;
            }
            // Any other reference, such as a plain class instance, ends up shared by original and
            // clone; Unity gives the clone its own copy of a serializable class.
            return value;
        }
    }
}
