// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: parts attached to a GameObject.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic]
        private static GameObject pendingOwner;

        internal GameObject owner;

        // Life-cycle bookkeeping used by EngineLoop.
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;
        internal Action[] messages;

        public Component()
        {
            owner = pendingOwner;
            pendingOwner = null;
            EngineLoop.Register(this);
        }

        internal static Component Create(Type type, GameObject owner)
        {
            Component c;
            pendingOwner = owner;
            try
            {
                if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    c = (Component)Activator.CreateInstance(type, true);
                }
                else
                {
                    c = (Component)RuntimeHelpers.GetUninitializedObject(type);
                    c.owner = owner;
                    EngineLoop.Register(c);
                }
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                pendingOwner = null;
            }
            c.owner = owner;
            return c;
        }

        public GameObject gameObject
        {
            // The owner is returned even after the component is destroyed; Unity throws a
            // MissingReferenceException there.
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transformComponent; }
        }

        internal override string GetName()
        {
            return owner != null ? owner.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (owner != null)
            {
                owner.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                EngineLoop.Refresh(this);
            }
        }

        internal void SetEnabledSilently(bool value)
        {
            isEnabled = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
