// Stands in for Easy Save 3's serializer: Newtonsoft.Json with ES3's member rules. A class saves its public fields and
// its [SerializeField]/[ES3Serializable] members, not const/readonly/static, [NonSerialized], [ES3NonSerializable] or
// [Obsolete] ones; values whose type differs from the declared one carry "$type"; UnityEngine.Object references are
// not saved, nor are delegates (written as null, left as they are on load).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

internal static class ES3Json
{
    internal static readonly object FileLock = new object();

    private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new ES3ContractResolver(),
        TypeNameHandling = TypeNameHandling.Auto,
        TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
        SerializationBinder = new ES3Binder(),
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        MaxDepth = 512,
        Converters = { new UnityObjectConverter() },
    });

    internal static JToken ToToken(object value, Type declared)
    {
        using (JTokenWriter writer = new JTokenWriter())
        {
            serializer.Serialize(writer, value, declared);
            return writer.Token ?? JValue.CreateNull();
        }
    }

    internal static object FromToken(JToken token, Type type)
    {
        using (JsonReader reader = token.CreateReader()) { return serializer.Deserialize(reader, type); }
    }

    internal static void Populate(JToken token, object target)
    {
        if (target == null) throw new ArgumentNullException(nameof(target), "LoadInto needs an object to load into.");
        using (JsonReader reader = token.CreateReader()) { serializer.Populate(reader, target); }
    }

    /// <summary>The file's keys, or null when there is no file. Content that does not parse throws.</summary>
    internal static JObject ReadRoot(string path)
    {
        if (!File.Exists(path)) return null;
        string text = File.ReadAllText(path);
        if (text.Length == 0) return new JObject();
        using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None, MaxDepth = 512 })
        {
            JObject root = JObject.Load(reader);
            if (reader.Read()) throw new JsonReaderException("Unexpected content after the end of the save data in \"" + path + "\".");
            return root;
        }
    }

    /// <summary>Writes the whole file through a temporary file, so a failed write leaves the old file whole.</summary>
    internal static void WriteRoot(string path, JObject root)
    {
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        string tmp = path + ".tmp";
        // Written compact, "key":value, as the game reads fields from a save's head by text (SaveFiles.ReadHeadFields).
        File.WriteAllText(tmp, root.ToString(Formatting.None));
        File.Move(tmp, path, true);
    }

    private static bool Has<A>(MemberInfo m) where A : Attribute { return m.IsDefined(typeof(A), true); }

    private static bool Skipped(Type t)
    {
        return typeof(Delegate).IsAssignableFrom(t) || typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsPointer || t == typeof(IntPtr);
    }

    private static bool IsSystem(Type t)
    {
        string asm = t.Assembly.GetName().Name;
        return asm == "mscorlib" || asm == "netstandard" || asm.StartsWith("System", StringComparison.Ordinal) || asm.StartsWith("Microsoft", StringComparison.Ordinal);
    }

    private sealed class ES3ContractResolver : DefaultContractResolver
    {
        protected override JsonObjectContract CreateObjectContract(Type type)
        {
            JsonObjectContract contract = base.CreateObjectContract(type);
            // Like ES3, a class without a parameterless constructor is created without running one.
            if (contract.DefaultCreator == null && !type.IsAbstract && !type.IsInterface && !IsSystem(type))
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            if (IsSystem(type)) return base.CreateProperties(type, memberSerialization);
            // Unity's own structs (vectors, colours, rects) keep every field.
            bool unityStruct = type.IsValueType && type.Assembly == typeof(UnityEngine.Object).Assembly;
            List<JsonProperty> props = new List<JsonProperty>();
            HashSet<string> names = new HashSet<string>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && !IsSystem(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || Skipped(f.FieldType) || Has<NonSerializedAttribute>(f)
                        || Has<ES3NonSerializableAttribute>(f) || Has<ObsoleteAttribute>(f)) continue;
                    if (!(unityStruct || f.IsPublic || Has<UnityEngine.SerializeField>(f) || Has<ES3SerializableAttribute>(f))) continue;
                    Add(props, names, f, memberSerialization);
                }
                foreach (PropertyInfo p in t.GetProperties(flags))
                {
                    if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0 || Skipped(p.PropertyType)
                        || Has<ES3NonSerializableAttribute>(p) || Has<ObsoleteAttribute>(p)) continue;
                    if (!(Has<UnityEngine.SerializeField>(p) || Has<ES3SerializableAttribute>(p))) continue;
                    Add(props, names, p, memberSerialization);
                }
            }
            return props;
        }

        private void Add(List<JsonProperty> props, HashSet<string> names, MemberInfo member, MemberSerialization ms)
        {
            JsonProperty prop = CreateProperty(member, ms);
            prop.Readable = true;
            prop.Writable = true;
            prop.Ignored = false;
            // A base-class member hidden by a derived one of the same name keeps its own entry.
            if (!names.Add(prop.PropertyName))
            {
                prop.PropertyName = member.DeclaringType.Name + "." + member.Name;
                names.Add(prop.PropertyName);
            }
            props.Add(prop);
        }
    }

    /// <summary>UnityEngine.Object references and delegates inside collections are not saved; loading leaves the existing value.</summary>
    private sealed class UnityObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return Skipped(objectType); }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer s) { writer.WriteNull(); }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
        {
            reader.Skip();
            return existingValue;
        }
    }

    /// <summary>"$type" names from a file may only name plain data: game, mod or Unity types, and the framework's
    /// primitives, tuples and generic collections of those. Delegates and other framework types are refused.</summary>
    private sealed class ES3Binder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type t = base.BindToType(assemblyName, typeName);
            if (!Allowed(t)) throw new JsonSerializationException("Type \"" + typeName + "\" may not be loaded from a save file.");
            return t;
        }

        private static bool Allowed(Type t)
        {
            if (t.IsArray) return Allowed(t.GetElementType());
            if (Skipped(t)) return false;
            if (t.IsGenericType && !t.IsGenericTypeDefinition)
            {
                foreach (Type arg in t.GetGenericArguments()) if (!Allowed(arg)) return false;
                t = t.GetGenericTypeDefinition();
            }
            if (!IsSystem(t)) return true;
            string ns = t.Namespace ?? "";
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(TimeSpan)
                || t == typeof(DateTimeOffset) || t == typeof(Guid) || t == typeof(object) || t == typeof(Nullable<>)
                || t.FullName.StartsWith("System.ValueTuple", StringComparison.Ordinal) || t.FullName.StartsWith("System.Tuple", StringComparison.Ordinal)
                || t.FullName.StartsWith("System.Collections.Generic.KeyValuePair", StringComparison.Ordinal)
                || ns == "System.Collections.Generic" || ns == "System.Collections.ObjectModel";
        }
    }
}
