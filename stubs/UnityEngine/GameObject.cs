// Stand-in for the Unity engine's GameObject: a named holder of components with an active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool isTemplate;
        private bool active = true;

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineLoop.Register(this);
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transformComponent = (Transform)Component.Create(rect ? typeof(RectTransform) : typeof(Transform), this);
            this.components.Add(transformComponent);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed)
                {
                    return false;
                }
                Transform p = transformComponent.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            EngineLoop.RefreshHierarchy(this);
        }

        internal void SetActiveSilently(bool value)
        {
            active = value;
        }

        internal bool IsTemplate
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parent)
                {
                    if (t.gameObject.isTemplate)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// DisallowMultipleComponent is never checked, so a second copy is added, while Unity
        /// refuses it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transformComponent is RectTransform))
                {
                    SwapTransform();
                }
                return transformComponent;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in req.types)
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c = Component.Create(type, this);
            components.Add(c);
            EngineLoop.Refresh(c);
            return c;
        }

        private void SwapTransform()
        {
            Transform old = transformComponent;
            RectTransform rt = (RectTransform)Component.Create(typeof(RectTransform), this);
            rt.CopyFrom(old);
            Transform parent = old.parent;
            int index = parent != null ? parent.children.IndexOf(old) : -1;
            if (parent != null)
            {
                parent.children[index] = rt;
            }
            rt.parentTransform = parent;
            foreach (Transform child in old.children)
            {
                child.parentTransform = rt;
                rt.children.Add(child);
            }
            old.children.Clear();
            old.parentTransform = null;
            components[components.IndexOf(old)] = rt;
            transformComponent = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T found)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(transformComponent, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in t.gameObject.components)
            {
                if (!c.destroyed && c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in t.children.ToArray())
            {
                Collect(child, includeInactive, list);
            }
        }
    }
}
