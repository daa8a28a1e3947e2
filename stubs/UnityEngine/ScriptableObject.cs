// Stand-in for the Unity engine's ScriptableObject: a data object made with CreateInstance.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateSilently(type);
            so.Enable();
            return so;
        }

        internal void Enable()
        {
            EngineLoop.CallMessage(this, "Awake");
            EngineLoop.CallMessage(this, "OnEnable");
        }

        internal static ScriptableObject CreateSilently(Type type)
        {
            ScriptableObject so;
            if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                so = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            else
            {
                so = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(type);
            }
            // Unity leaves a new instance's name empty; this stub names it after its type.
            so.name = type.Name;
            return so;
        }
    }
}
