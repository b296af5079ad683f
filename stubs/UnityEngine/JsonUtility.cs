// Stand-in for UnityEngine.JsonUtility (Unity is not on this machine): Unity's JSON rules (serialized fields only,
// null strings as "", null [Serializable] fields as default instances, object references as instanceIDs, enums as
// integers, no dictionaries, no top-level arrays) on Newtonsoft.Json with a field-based contract resolver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializer writer = JsonSerializer.Create(Settings(true));
        static readonly JsonSerializer reader = JsonSerializer.Create(Settings(false));

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // Unlike Unity, whose ToJson also accepts ScriptableObject, this stub throws for every
            // engine type other than MonoBehaviour.
            if (obj is Object && !(obj is MonoBehaviour)) throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            Type type = obj.GetType();
            if (type.IsPrimitive || obj is string || obj is IEnumerable) return "{}";
            var text = new StringWriter();
            using (var json = new JsonTextWriter(text))
            {
                json.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                json.Indentation = 4;
                writer.Serialize(json, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            JObject source = Parse(json);
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsArray || type.IsPrimitive || type == typeof(string) || typeof(IEnumerable).IsAssignableFrom(type))
                throw new ArgumentException("JSON must represent an object type.");
            object target = UnityContractResolver.NewInstance(type);
            Populate(source, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            // Unlike Unity, whose FromJsonOverwrite also accepts ScriptableObject, this stub
            // throws for every engine type other than MonoBehaviour.
            if (objectToOverwrite is Object && !(objectToOverwrite is MonoBehaviour))
                throw new ArgumentException("Engine types cannot be overwritten from JSON outside the Editor.");
            Populate(Parse(json), objectToOverwrite);
        }

        static JObject Parse(string json)
        {
            JToken token;
            try
            {
                var text = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
                token = JToken.ReadFrom(text);
                while (text.Read())
                    if (text.TokenType != JsonToken.Comment) throw new JsonReaderException("The document root must not be followed by other values.");
            }
            catch (JsonReaderException ex)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message, ex);
            }
            if (!(token is JObject obj)) throw new ArgumentException("JSON must represent an object type.");
            return obj;
        }

        static void Populate(JObject source, object target)
        {
            try
            {
                UnityContractResolver.KeepExactNames(source, target.GetType());
                using (var json = source.CreateReader()) reader.Populate(json, target);
            }
            catch (JsonException ex)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message, ex);
            }
        }

        static JsonSerializerSettings Settings(bool forWriting)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new UnityContractResolver(forWriting),
                NullValueHandling = forWriting ? NullValueHandling.Include : NullValueHandling.Ignore,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                TypeNameHandling = TypeNameHandling.None,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                DateParseHandling = DateParseHandling.None,
                FloatFormatHandling = FloatFormatHandling.Symbol,
            };
            settings.Converters.Add(new ObjectReferenceConverter());
            if (!forWriting) settings.Converters.Add(new StructOverwriteConverter());
            return settings;
        }

        /// <summary>How an object reference is written: {"instanceID":N}, 0 for none.</summary>
        sealed class ObjectReference
        {
            public readonly int instanceID;
            public ObjectReference(Object target) { instanceID = target == null ? 0 : target.GetInstanceID(); }
        }

        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanRead { get { return false; } }
            public override bool CanConvert(Type objectType) { return objectType == typeof(ObjectReference); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(((ObjectReference)value).instanceID);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) { throw new NotSupportedException(); }
        }

        /// <summary>Reads a struct field into a copy of its current value, so names the JSON leaves out keep their values.</summary>
        sealed class StructOverwriteConverter : JsonConverter
        {
            public override bool CanWrite { get { return false; } }

            public override bool CanConvert(Type objectType)
            {
                return objectType.IsValueType && !objectType.IsPrimitive && !objectType.IsEnum && UnityContractResolver.IsUnityType(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                object box = existingValue != null ? RuntimeHelpers.GetObjectValue(existingValue) : UnityContractResolver.NewInstance(objectType);
                if (reader.TokenType == JsonToken.StartObject) serializer.Populate(reader, box);
                else reader.Skip();
                return box;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
        }

        /// <summary>Unity's field rules for Newtonsoft: the fields Unity serializes (public or [SerializeField], of
        /// serializable types, base class first), never properties. When writing, values are given Unity's form.</summary>
        sealed class UnityContractResolver : DefaultContractResolver
        {
            static readonly Dictionary<Type, bool> recursive = new Dictionary<Type, bool>();
            readonly bool forWriting;

            public UnityContractResolver(bool forWriting) { this.forWriting = forWriting; }

            public static object NewInstance(Type type)
            {
                object made = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                // As Unity's serializer makes it: fields the JSON leaves out hold "", empty arrays and lists.
                if (!type.IsValueType && IsUnityType(type)) Serializer.ApplyDefaults(made);
                return made;
            }

            // Serializable by Unity's rules and not one of .NET's own types (Dictionary, HashSet, DateTime, decimal...).
            public static bool IsUnityType(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
                if (t.IsArray) return IsUnityType(t.GetElementType());
                if (IsList(t)) return IsUnityType(t.GetGenericArguments()[0]);
                return t.Namespace == null || !(t.Namespace == "System" || t.Namespace.StartsWith("System."));
            }

            static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

            static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null; }

            static IEnumerable<FieldInfo> Fields(Type type)
            {
                return Serializer.SerializedFields(type)
                    .Where(f => IsUnityType(f.FieldType))
                    .OrderBy(f => Depth(f.DeclaringType));
            }

            static int Depth(Type t)
            {
                int depth = 0;
                for (; t != null; t = t.BaseType) depth++;
                return depth;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string) || objectType == typeof(object)
                    || objectType.IsArray || IsList(objectType) || Nullable.GetUnderlyingType(objectType) != null)
                    return base.CreateContract(objectType);
                JsonObjectContract contract = CreateObjectContract(objectType);
                contract.DefaultCreator = () => NewInstance(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                foreach (var field in Fields(type))
                {
                    if (properties.Any(p => p.PropertyName == field.Name)) continue;
                    Type t = field.FieldType;
                    Type element = ElementType(t);
                    bool reference = typeof(Object).IsAssignableFrom(element ?? t);
                    var property = new JsonProperty
                    {
                        PropertyName = field.Name,
                        UnderlyingName = field.Name,
                        DeclaringType = field.DeclaringType,
                        // Written values take Unity's form (an object reference becomes its instanceID), so
                        // the writer goes by the value's own type.
                        PropertyType = forWriting ? typeof(object) : t,
                        ValueProvider = new FieldValueProvider(field, forWriting),
                        Readable = true,
                        Writable = true,
                        // Arrays and lists are replaced as a whole; a nested class is overwritten in place.
                        ObjectCreationHandling = element != null ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto,
                    };
                    // Object references are not restored from JSON: the field keeps what it holds.
                    if (reference) property.ShouldDeserialize = _ => false;
                    properties.Add(property);
                }
                return properties;
            }

            /// <summary>Drops the names that match no field exactly: Unity matches names case-sensitively,
            /// Newtonsoft would fall back to a case-insensitive match.</summary>
            public static void KeepExactNames(JObject source, Type type)
            {
                var fields = Fields(type).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.First().FieldType);
                foreach (var property in source.Properties().ToList())
                {
                    if (!fields.TryGetValue(property.Name, out Type t)) { property.Remove(); continue; }
                    Type element = ElementType(t);
                    if (element == null && property.Value is JObject nested) KeepExactNames(nested, t);
                    else if (element != null && property.Value is JArray items)
                        foreach (var item in items.OfType<JObject>()) KeepExactNames(item, element);
                }
            }

            // A class that contains itself (directly or through its fields) is not expanded from null.
            static bool IsRecursive(Type type)
            {
                lock (recursive)
                {
                    if (recursive.TryGetValue(type, out bool known)) return known;
                    var seen = new HashSet<Type>();
                    var pending = new Stack<Type>(Fields(type).Select(f => ElementType(f.FieldType) ?? f.FieldType));
                    bool found = false;
                    while (pending.Count > 0 && !found)
                    {
                        Type t = pending.Pop();
                        if (t == type) found = true;
                        else if (t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && seen.Add(t))
                            foreach (var f in Fields(t)) pending.Push(ElementType(f.FieldType) ?? f.FieldType);
                    }
                    return recursive[type] = found;
                }
            }

            /// <summary>Unity's written form of a field value.</summary>
            static object Written(object value, Type declared)
            {
                if (typeof(Object).IsAssignableFrom(declared)) return new ObjectReference(value as Object);
                if (declared == typeof(string)) return value ?? "";
                Type element = ElementType(declared);
                if (element != null)
                {
                    var items = value as IList;
                    var result = new object[items == null ? 0 : items.Count];
                    for (int i = 0; i < result.Length; i++) result[i] = Written(items[i], element);
                    return result;
                }
                if (value == null && declared.IsClass && !IsRecursive(declared)) return NewInstance(declared);
                return value;
            }

            sealed class FieldValueProvider : IValueProvider
            {
                readonly FieldInfo field;
                readonly bool forWriting;

                public FieldValueProvider(FieldInfo field, bool forWriting)
                {
                    this.field = field;
                    this.forWriting = forWriting;
                }

                public object GetValue(object target)
                {
                    object value = field.GetValue(target);
                    return forWriting ? Written(value, field.FieldType) : value;
                }

                public void SetValue(object target, object value) { field.SetValue(target, value); }
            }
        }
    }
}
