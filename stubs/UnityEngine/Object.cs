// Stand-in for the Unity engine's Object: names, Unity-style null checks, Instantiate, Destroy and Find*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;

        internal int instanceId = NewId();
        internal bool destroyed;
        private string objectName = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value ?? ""); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value;
        }

        internal static int NewId()
        {
            return ++nextId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o is null)
            {
                return other == null && IsNull(this);
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original);
        }

        /// <summary>Destroys at the end of the current frame (at once when called outside a frame).</summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.QueueDestroy(obj);
        }

        /// <summary>
        /// Empty in this stub, whereas Unity marks the object to survive scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
        }

        public static T FindObjectOfType<T>()
        {
            foreach (T found in EngineLoop.FindAll<T>(false))
            {
                return found;
            }
            return default(T);
        }

        public static T[] FindObjectsOfType<T>()
        {
            return new List<T>(EngineLoop.FindAll<T>(false)).ToArray();
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive)
        {
            return new List<T>(EngineLoop.FindAll<T>(includeInactive)).ToArray();
        }
    }
}
