// Stand-in for the Unity engine's player loop: a host-driven, fixed-step frame loop that runs the scripts' messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using VoxelBusters.NativePlugins;

namespace UnityEngine
{
    /// <summary>Host-facing: drives the scene frame by frame (src/ code must not use it).</summary>
    public static class EngineLoop
    {
        private const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnGUI = 5, OnDisable = 6, OnDestroy = 7;
        /// <summary>
        /// Only these eight messages are ever called; FixedUpdate and the other Unity messages,
        /// such as OnApplicationQuit, never run here.
        /// </summary>
        private static readonly string[] MessageNames =
            { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnGUI", "OnDisable", "OnDestroy" };
        private static readonly Action[] NoMessages = new Action[MessageNames.Length];
        private static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

        private static readonly List<Object> all = new List<Object>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static bool started;
        private static bool inFrame;

        /// <summary>Runs one fixed 1/60 s frame.</summary>
        public static void Frame()
        {
            inFrame = true;
            try
            {
                Time.Advance();
                all.RemoveAll(o => o.destroyed);
                if (!started)
                {
                    started = true;
                    foreach (Object o in all.ToArray())
                    {
                        if (o is Component c)
                        {
                            Refresh(c);
                        }
                    }
                }
                List<Component> live = new List<Component>();
                foreach (Object o in all)
                {
                    if (o is Component c && !(c is Transform))
                    {
                        live.Add(c);
                    }
                }

                foreach (Component c in live)
                {
                    if (c.onEnabled && !c.started && !c.destroyed)
                    {
                        c.started = true;
                        Call(c, Start);
                    }
                }
                foreach (Component c in live)
                {
                    if (c.onEnabled && c.started && !c.destroyed)
                    {
                        Call(c, Update);
                    }
                }
                foreach (Component c in live)
                {
                    if (c.onEnabled && !c.destroyed)
                    {
                        if (c is Animator animator)
                        {
                            animator.Advance();
                        }
                        else if (c is AudioSource audio)
                        {
                            audio.Advance();
                        }
                    }
                }
                Services.AdNetwork.Advance(Time.unscaledDeltaTime);
                foreach (Component c in live)
                {
                    if (c.onEnabled && c.started && !c.destroyed)
                    {
                        Call(c, LateUpdate);
                    }
                }
                GUI.BeginPass();
                foreach (Component c in live)
                {
                    if (c.onEnabled && c.started && !c.destroyed)
                    {
                        // OnGUI runs once per frame here; Unity calls it several times a frame,
                        // once for each GUI event such as layout and repaint.
                        Call(c, OnGUI);
                    }
                }
                GUI.EndPass();
                while (pendingDestroy.Count > 0)
                {
                    Object[] batch = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (Object o in batch)
                    {
                        DestroyNow(o);
                    }
                }
                Input.EndFrame();
            }
            finally
            {
                inFrame = false;
            }
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Marks a hierarchy as a prefab template: it never runs and Find* skip it; its clones are live.</summary>
        public static void MakePrefab(GameObject root)
        {
            root.isTemplate = true;
            RefreshHierarchy(root);
        }

        /// <summary>Destroys every object and clears time, input, GUI clicks and recorded host data.</summary>
        public static void Reset()
        {
            pendingDestroy.Clear();
            foreach (Object o in all.ToArray())
            {
                if (o is GameObject go && !go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (Object o in all)
            {
                o.destroyed = true;
            }
            all.Clear();
            started = false;
            inFrame = false;
            Time.Reset();
            Input.Clear();
            GUI.ResetState();
            UnityEngine.Analytics.Analytics.Events.Clear();
            NPBinding.Sharing.Clear();
            Services.AdNetwork.ResetState();
            Services.AppStore.ResetState();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Exceptions.Clear();
        }

        internal static void Register(Object o)
        {
            all.Add(o);
        }

        internal static IEnumerable<T> FindAll<T>(bool includeInactive)
        {
            foreach (Object o in all)
            {
                if (o.destroyed || !(o is T found))
                {
                    continue;
                }
                GameObject go = o is Component c ? c.owner : o as GameObject;
                if (go == null || go.destroyed || go.IsTemplate || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                yield return found;
            }
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity.</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.owner == null || c is Transform)
            {
                return;
            }
            bool live = started && !c.owner.IsTemplate && c.owner.activeInHierarchy;
            if (live && !c.awoken)
            {
                c.awoken = true;
                Call(c, Awake);
                live = !c.destroyed && !c.owner.IsTemplate && c.owner.activeInHierarchy;
            }
            bool shouldBeEnabled = live && (!(c is Behaviour b) || b.enabled);
            if (shouldBeEnabled && !c.onEnabled)
            {
                c.onEnabled = true;
                Call(c, OnEnable);
            }
            else if (!shouldBeEnabled && c.onEnabled)
            {
                c.onEnabled = false;
                Call(c, OnDisable);
            }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (inFrame)
            {
                if (!pendingDestroy.Contains(obj))
                {
                    pendingDestroy.Add(obj);
                }
            }
            else
            {
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.onEnabled)
                        {
                            c.onEnabled = false;
                            Call(c, OnDisable);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.awoken && !c.destroyed)
                        {
                            Call(c, OnDestroy);
                        }
                    }
                }
                Transform parent = go.transform.parent;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                    return;
                }
                if (c.onEnabled)
                {
                    c.onEnabled = false;
                    Call(c, OnDisable);
                }
                if (c.awoken)
                {
                    Call(c, OnDestroy);
                }
                c.destroyed = true;
                if (c.owner != null)
                {
                    c.owner.components.Remove(c);
                }
            }
            else
            {
                // Other objects, such as a ScriptableObject, are only flagged here; Unity also
                // calls their OnDisable and OnDestroy.
                obj.destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        /// <summary>Calls a message on a non-component object such as a ScriptableObject.</summary>
        internal static void CallMessage(Object target, string message)
        {
            int index = Array.IndexOf(MessageNames, message);
            MethodInfo method = GetMethods(target.GetType())[index];
            if (method != null)
            {
                Invoke(() => method.Invoke(target, null));
            }
        }

        private static void Call(Component c, int message)
        {
            if (c.messages == null)
            {
                c.messages = BuildMessages(c);
            }
            Action action = c.messages[message];
            if (action != null)
            {
                Invoke(action);
            }
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                Exceptions.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException.ToString());
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
                Console.Error.WriteLine(e.ToString());
            }
        }

        /// <summary>Host-facing: the exceptions script messages threw since the last Reset.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        private static Action[] BuildMessages(Component c)
        {
            if (!(c is MonoBehaviour))
            {
                return NoMessages;
            }
            MethodInfo[] methods = GetMethods(c.GetType());
            Action[] actions = new Action[methods.Length];
            for (int i = 0; i < methods.Length; i++)
            {
                MethodInfo m = methods[i];
                if (m == null)
                {
                    continue;
                }
                if (m.ReturnType == typeof(void))
                {
                    actions[i] = (Action)m.CreateDelegate(typeof(Action), c);
                }
                else
                {
                    // The result is dropped, so an IEnumerator Start never runs its body here;
                    // Unity runs such a Start as a coroutine.
                    actions[i] = () => m.Invoke(c, null);
                }
            }
            return actions;
        }

        private static MethodInfo[] GetMethods(Type type)
        {
            MethodInfo[] methods;
            if (messageCache.TryGetValue(type, out methods))
            {
                return methods;
            }
            methods = new MethodInfo[MessageNames.Length];
            for (int i = 0; i < MessageNames.Length; i++)
            {
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(MessageNames[i],
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        methods[i] = m;
                        break;
                    }
                }
            }
            messageCache[type] = methods;
            return methods;
        }
    }
}
