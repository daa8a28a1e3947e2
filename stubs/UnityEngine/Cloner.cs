// Stand-in for the Unity engine's Instantiate: clones a hierarchy and copies its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags FieldFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original)
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original is Component comp ? comp.gameObject : original as GameObject;
            if (original is Material material)
            {
                return new Material(material);
            }
            if (sourceRoot == null)
            {
                // Other objects are copied field for field, serialized or not, and any
                // [Serializable] class instance stays shared with the original; Unity copies only
                // serialized data and gives the clone its own instances.
                Object copy = (Object)CloneMemberwise(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = new List<GameObject>();
            GameObject cloneRoot = CloneObjects(sourceRoot, null, map, sources);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (GameObject source in sources)
            {
                foreach (Component c in source.components)
                {
                    if (!(c is Transform) && !c.destroyed)
                    {
                        CopyFields(c, map[c], map);
                    }
                }
            }
            EngineLoop.RefreshHierarchy(cloneRoot);
            return (Object)map[original];
        }

        private static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map, List<GameObject> sources)
        {
            GameObject clone = new GameObject(source.name,
                source.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            sources.Add(source);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.CopyFrom(source.transform);
            clone.SetActiveSilently(source.activeSelf);
            if (parent != null)
            {
                clone.transform.parentTransform = parent;
                parent.children.Add(clone.transform);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = Component.Create(c.GetType(), clone);
                clone.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneObjects(child.gameObject, clone.transform, map, sources);
            }
            return clone;
        }

        private static object CloneMemberwise(object o)
        {
            MethodInfo mw = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            object copy = mw.Invoke(o, null);
            if (copy is Object uo)
            {
                uo.instanceId = Object.NewId();
                uo.destroyed = false;
            }
            return copy;
        }

        /// <summary>Copies the fields Unity would serialize from one object onto another.</summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour))
                {
                    continue;
                }
                if (t == typeof(Behaviour))
                {
                    ((Behaviour)to).SetEnabledSilently(((Behaviour)from).enabled);
                    continue;
                }
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!engineType && !IsSerializedField(f))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map, engineType));
                }
            }
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            // Every value type counts as serializable here, so script fields of structs without
            // [Serializable] get copied; Unity serializes a user struct only when it is marked
            // [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType)
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Nested containers and multidimensional arrays pass this check here, so such fields
            // are copied; Unity serializes neither.
            if (t.IsArray)
            {
                return IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            return IsSerializableClass(t);
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !IsFrameworkType(t);
        }

        internal static bool IsFrameworkType(Type t)
        {
            string asm = t.Assembly.GetName().Name;
            return t.Assembly == typeof(object).Assembly || asm.StartsWith("System") || asm.StartsWith("Microsoft");
        }

        private static object CopyValue(object value, Dictionary<object, object> map, bool engineType)
        {
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (value is Object uo)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            if (value is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    object target;
                    Delegate copy = part.Target != null && map.TryGetValue(part.Target, out target)
                        ? Delegate.CreateDelegate(part.GetType(), target, part.Method)
                        : part;
                    result = Delegate.Combine(result, copy);
                }
                return result;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, engineType), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, engineType));
                }
                return list;
            }
            if (t.IsValueType)
            {
                if (IsFrameworkType(t) || t.Assembly == typeof(Object).Assembly)
                {
                    return value;
                }
                object boxed = value;
                CopyFields(value, boxed, map);
                return boxed;
            }
            if (IsSerializableClass(t))
            {
                object copy = NewInstance(t);
                CopyFields(value, copy, map);
                return copy;
            }
            return engineType ? value : null;
        }

        internal static object NewInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
