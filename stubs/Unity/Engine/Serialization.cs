// Stand-in for Unity's serializer as seen by the game: JsonUtility (through Newtonsoft.Json, Unity's field rules) and
// the field copy that Object.Instantiate does (serialized fields copied, references inside the copied tree re-pointed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Unity's rules for which fields are serialized.</summary>
    internal static class UnitySerialization
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { Type e = t.GetGenericArguments()[0]; return !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e); }
            if (t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == engine) return true;
            if (t.IsGenericType && (t.Namespace ?? "").StartsWith("System")) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        /// <summary>Instance fields, base class first, each class in declaration order (as Unity writes them).</summary>
        internal static IEnumerable<FieldInfo> AllFields(Type t, Type stopAt)
        {
            var chain = new List<Type>();
            for (; t != null && t != stopAt && t != typeof(object); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken));
        }
    }

    public static class JsonUtility
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                UnitySerialization.AllFields(objectType, typeof(Object)).Where(UnitySerialization.IsSerializedField)
                    .Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true; p.Writable = true;
                var f = (FieldInfo)member;
                Type ft = f.FieldType;
                if (ft == typeof(string) || (ft.IsClass && !ft.IsAbstract && (ft.IsArray || ft.GetConstructor(Type.EmptyTypes) != null)))
                    p.ValueProvider = new NullToEmpty(p.ValueProvider, ft);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                // Unity's serializer needs no constructor: a class without a parameterless one is made uninitialized.
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }

        /// <summary>Unity writes a null string as "", a null list or array as [], a null class as its default.</summary>
        sealed class NullToEmpty : IValueProvider
        {
            readonly IValueProvider inner; readonly Type type;
            public NullToEmpty(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public object GetValue(object target)
            {
                object v = inner.GetValue(target);
                if (v != null) return v;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                return Activator.CreateInstance(type);
            }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatParseHandling = FloatParseHandling.Double,
            MaxDepth = 10,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsArray || obj is IList) return "{}";
            var s = new JsonSerializerSettings(settings) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None };
            return JsonConvert.SerializeObject(obj, s);
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            object o = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            try { JsonConvert.PopulateObject(json, o, settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            return o;
        }
    }

    /// <summary>Object.Instantiate: clones GameObject trees, components and other objects.</summary>
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject), typeof(Transform), typeof(RectTransform) };

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos = null, Quaternion? rot = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var map0 = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)CreateLike(original);
                CopyFields(original, copy, map0, false);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) { Messages.Send(so, "Awake"); Messages.Send(so, "OnEnable"); }
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            Runtime.BuildThenWake(() =>
            {
                root = CloneTree(srcGo, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, false);
                root.name = srcGo.name + "(Clone)";
                if (parent != null)
                {
                    root.tr.SetParent(parent, false);
                    if (worldStays) { root.tr.rotation = srcGo.tr.rotation; root.tr.position = srcGo.tr.position; }
                }
                if (pos.HasValue) root.tr.position = pos.Value;
                if (rot.HasValue) root.tr.rotation = rot.Value;
            }, () => new[] { root });
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[src] = dst;
            dst.tag = src.tag; dst.layer = src.layer;
            if (!src.activeSelf) dst.SetActive(false);
            dst.tr.CopyFrom(src.tr);
            map[src.tr] = dst.tr;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)CreateLike(c);
                n.go = dst;
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in src.tr.children)
            {
                if (ch.destroyed) continue;
                GameObject cc = CloneTree(ch.go, map);
                cc.tr.parentTr = dst.tr; dst.tr.children.Add(cc.tr);
                Runtime.RootsChanged(cc.tr, false);
            }
            return dst;
        }

        static object CreateLike(object o)
        {
            Type t = o.GetType();
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// <summary>Copies fields: game types by Unity's rules; engine types (stand-ins) all their own state.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            // Fields are copied directly by reflection, so ISerializationCallbackReceiver's
            // OnBeforeSerialize and OnAfterDeserialize are never called on the original or the
            // clone. Unity's Instantiate goes through its serializer and calls both.
            foreach (FieldInfo f in UnitySerialization.AllFields(src.GetType(), null))
            {
                if (f.IsStatic || f.IsLiteral) continue;
                if (coreTypes.Contains(f.DeclaringType)) continue;
                bool engineField = f.DeclaringType.Assembly == engine;
                if (!engineField && !all && !UnitySerialization.IsSerializedField(f)) continue;
                if (!engineField && f.IsInitOnly) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, engineField || all));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engineOwned)
        {
            // A null stays null in the clone, even in a serialized string or plain-class field.
            // Unity's serializer writes such fields as an empty string or a default instance, so
            // after Unity's Instantiate they are not null.
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type || v is MemberInfo) return v;
            // The map makes two serialized fields that share one plain-class object share one copy
            // in the clone. Unity serializes such objects inline, without SerializeReference, so
            // after Unity's Instantiate each field holds its own separate copy.
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array arr)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, engineOwned), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in list) nl.Add(CopyValue(e, map, engineOwned));
                return nl;
            }
            if (!engineOwned && !t.IsValueType && !UnitySerialization.IsSerializableType(t)) return v;
            if (t.IsValueType)
            {
                object boxed = v;
                object nb = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in UnitySerialization.AllFields(t, null)) if (!f.IsStatic) f.SetValue(nb, CopyValue(f.GetValue(boxed), map, engineOwned));
                return nb;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || v is ICollection && !(v is IList))
            {
                // Other collections: copy entries through their own copy constructor where there is one.
                try { object n = Activator.CreateInstance(t, v); map[v] = n; return n; } catch { return v; }
            }
            object copy = CreateLike(v);
            map[v] = copy;
            CopyFields(v, copy, map, engineOwned || t.Assembly == engine);
            return copy;
        }
    }
}
