// Stand-in for the Unity engine's JsonUtility: a small field-based JSON reader/writer (public and [SerializeField] fields, enums by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const BindingFlags FieldFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
            {
                WriteObject(writer, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object obj = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : Cloner.NewInstance(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                ReadObject(doc.RootElement, objectToOverwrite);
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !Cloner.IsFrameworkType(t) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    // Fields whose type derives from Object are skipped in both writing and
                    // reading here, whereas Unity's JsonUtility writes such a reference as an
                    // object holding its instance ID.
                    if (Cloner.IsSerializedField(f) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    yield return f;
                }
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj)
        {
            ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnBeforeSerialize();
            }
            writer.WriteStartObject();
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
                return;
            }
            if (value == null)
            {
                if (type.IsArray || IsList(type))
                {
                    writer.WriteStartArray();
                    writer.WriteEndArray();
                }
                else
                {
                    // A null field of a plain class type becomes JSON null here, whereas Unity's
                    // serializer has no null for such fields and writes an object filled with
                    // default values.
                    writer.WriteNullValue();
                }
                return;
            }
            if (type.IsEnum)
            {
                // Enums are written by name in this stub, while Unity's JsonUtility writes them as
                // integers; the reading code further down accepts either form.
                writer.WriteStringValue(value.ToString());
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: writer.WriteBooleanValue((bool)value); return;
                case TypeCode.Char: writer.WriteStringValue(value.ToString()); return;
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64: writer.WriteNumberValue(Convert.ToInt64(value)); return;
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64: writer.WriteNumberValue(Convert.ToUInt64(value)); return;
                case TypeCode.Single: writer.WriteNumberValue((float)value); return;
                case TypeCode.Double: writer.WriteNumberValue((double)value); return;
                // Decimal values, and DateTime values on the next line as round-trip ISO 8601
                // strings, are written by this stub, whereas Unity's serializer does not support
                // either type and leaves such fields out.
                case TypeCode.Decimal: writer.WriteNumberValue((decimal)value); return;
                case TypeCode.DateTime: writer.WriteStringValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture)); return;
            }
            if (value is IList list)
            {
                Type element = ElementType(type);
                writer.WriteStartArray();
                foreach (object item in list)
                {
                    WriteValue(writer, item, element);
                }
                writer.WriteEndArray();
                return;
            }
            WriteObject(writer, value);
        }

        private static void ReadObject(JsonElement element, object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                JsonElement value;
                if (!element.TryGetProperty(f.Name, out value))
                {
                    continue;
                }
                object current = f.GetValue(target);
                object read;
                if (TryRead(value, f.FieldType, current, out read))
                {
                    f.SetValue(target, read);
                }
            }
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnAfterDeserialize();
            }
        }

        private static bool TryRead(JsonElement e, Type type, object current, out object result)
        {
            result = null;
            try
            {
                if (e.ValueKind == JsonValueKind.Null)
                {
                    if (type.IsValueType)
                    {
                        return false;
                    }
                    return true;
                }
                if (type == typeof(string))
                {
                    result = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                    return true;
                }
                if (type.IsEnum)
                {
                    result = e.ValueKind == JsonValueKind.String
                        ? Enum.Parse(type, e.GetString())
                        : Enum.ToObject(type, e.GetInt64());
                    return true;
                }
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Boolean:
                        result = e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
                        return true;
                    case TypeCode.Char:
                        string s = e.GetString();
                        result = string.IsNullOrEmpty(s) ? '\0' : s[0];
                        return true;
                    case TypeCode.SByte:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.Byte:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        long l;
                        result = Convert.ChangeType(e.TryGetInt64(out l) ? l : (long)Math.Round(e.GetDouble()), type, CultureInfo.InvariantCulture);
                        return true;
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        result = Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
                        return true;
                    case TypeCode.DateTime:
                        result = DateTime.Parse(e.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                        return true;
                }
                if (type.IsArray || IsList(type))
                {
                    if (e.ValueKind != JsonValueKind.Array)
                    {
                        return false;
                    }
                    Type elementType = ElementType(type);
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        object read;
                        if (TryRead(item, elementType, null, out read))
                        {
                            list.Add(read);
                        }
                        else
                        {
                            list.Add(elementType.IsValueType ? Activator.CreateInstance(elementType) : null);
                        }
                    }
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(elementType, list.Count);
                        list.CopyTo(array, 0);
                        result = array;
                    }
                    else
                    {
                        result = list;
                    }
                    return true;
                }
                if (e.ValueKind != JsonValueKind.Object)
                {
                    return false;
                }
                object obj = type.IsValueType ? (current ?? Activator.CreateInstance(type)) : Cloner.NewInstance(type);
                ReadObject(e, obj);
                result = obj;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }
    }
}
