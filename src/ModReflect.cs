using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;

/// <summary>Reflection that keeps the mod isolation: every lookup is resolved first, and only hands out
/// types and members the calling mod could already reach, either straight or through a listed prerequisite
/// (see <see cref="ModScanner.GuardTypes"/> for the surface that stays off limits). These choose the overload,
/// check the arguments and make the call. A lookup that is refused throws a <see cref="ModReflectAccessException"/>
/// and leaves one line in the log per caller and member.</summary>
public static class ModReflect
{
    /// <summary>
    /// DeclaredOnly with the manual BaseType walks is what finds private members of base classes,
    /// which a plain lookup with NonPublic does not return from base types.
    /// </summary>
    const BindingFlags Declared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
                                  BindingFlags.Static | BindingFlags.DeclaredOnly;

    static readonly Dictionary<Type, Dictionary<string, MemberInfo>> valueMembers = new Dictionary<Type, Dictionary<string, MemberInfo>>();
    static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodsBySignature = new Dictionary<Type, Dictionary<string, MethodInfo>>();
    static readonly HashSet<string> logged = new HashSet<string>();

    // ------------------------------ types ------------------------------

    /// <summary>The type with this full name when the calling mod could already refer to it: the game itself,
    /// the mod's own types, a listed prerequisite's or one from an allowed engine namespace. Null otherwise.</summary>
    public static Type FindType(string fullName)
    {
        if (string.IsNullOrEmpty(fullName)) return null;
        string caller = ModLoader.CallingModId();
        // The game assembly first, then only what the caller could already use: a name that another mod also defines must land on the reachable one.
        foreach (Assembly assembly in ScopeAssemblies(caller))
        {
            Type type = null;
            // GetType can still throw for some names or load failures even with throwOnError
            // false. Swallowing that lets the search go on to the next assembly.
            try { type = assembly.GetType(fullName, false); } catch { }
            // The scope check still runs here because guard and Easy Save types live in the game
            // assembly itself.
            if (type != null && InScope(type, caller, out _)) return type;
        }
        // Failing that, a type from one of the allowed engine namespaces.
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            // Dynamic assemblies are skipped.
            if (assembly.IsDynamic) continue;
            Type type = null;
            try { type = assembly.GetType(fullName, false); } catch { }
            // This pass only returns types in the allowed engine namespaces.
            if (type != null && IsAllowedEngineType(type)) return type;
        }

        return null;
    }

    /// <summary>Types the caller could already name. With no modId, the game's types that are in reach;
    /// with a mod id, every type of that mod, which has to be running and be the caller or one of its
    /// running prerequisites.</summary>
    public static IEnumerable<Type> Types(string modId = null)
    {
        string caller = ModLoader.CallingModId();
        List<Type> scope = new List<Type>();
        if (modId == null)
        {
            foreach (Assembly assembly in GameAssemblies())
                scope.AddRange(LoadableTypes(assembly).Where(t => InScope(t, caller, out _)));
            return scope;
        }

        LoadedMod access = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
        if (access == null || access.Assembly == null)
            throw new ModReflectAccessException("'" + modId + "' is not a running mod");
        // With no calling mod this always throws, since IsRunningPrerequisite is false for a null
        // caller.
        if (caller != modId && !IsRunningPrerequisite(caller, modId))
            throw new ModReflectAccessException("'" + modId + "' is neither the calling mod nor one of its prerequisites (list it in <Prerequisites> to reach its types)");
        foreach (Assembly assembly in ModAssemblies(access))
            scope.AddRange(LoadableTypes(assembly));
        return scope;
    }

    // ------------------------------ fields/properties ------------------------------

    /// <summary>Whether the type has a field or property with that name, including the ones it inherits.</summary>
    public static bool Has(object target, string member)
    {
        if (target == null || string.IsNullOrEmpty(member)) return false;
        // Reach is not checked here, so this can be true for a member that Get then refuses.
        return FindValueMember(target.GetType(), member) != null;
    }

    public static object Get(object target, string member)
    {
        if (target == null) throw new ArgumentNullException("target");
        return ReadMember(target.GetType(), target, member);
    }

    /// <summary>
    /// A null value comes back as default(T), for example 0 for int. There is no numeric
    /// conversion, so a field holding an int read as long throws.
    /// </summary>
    public static T Get<T>(object target, string member) { return Convert<T>(Get(target, member), member); }

    public static object GetStatic(Type type, string member)
    {
        if (type == null) throw new ArgumentNullException("type");
        return ReadMember(type, null, member);
    }

    public static T GetStatic<T>(Type type, string member) { return Convert<T>(GetStatic(type, member), member); }

    public static T GetStatic<T>(string typeName, string member) { return Convert<T>(GetStatic(RequireType(typeName), member), member); }

    public static void Set(object target, string member, object value)
    {
        if (target == null) throw new ArgumentNullException("target");
        WriteMember(target.GetType(), target, member, value);
    }

    public static void SetStatic(Type type, string member, object value)
    {
        if (type == null) throw new ArgumentNullException("type");
        WriteMember(type, null, member, value);
    }

    public static void SetStatic(string typeName, string member, object value) { SetStatic(RequireType(typeName), member, value); }

    // ------------------------------ methods ------------------------------

    /// <summary>Calls the method on the instance; with no signature the overload is taken out of the
    /// arguments, exactly one overload has to fit them.</summary>
    public static object Call(object target, string method, params object[] args)
    {
        if (target == null) throw new ArgumentNullException("target");
        return Invoke(target.GetType(), target, method, null, args);
    }

    /// <summary>Calls the overload with exactly these parameter types, this is the way to pick an overload
    /// the arguments alone do not settle.</summary>
    public static object Call(object target, string method, Type[] signature, params object[] args)
    {
        if (target == null) throw new ArgumentNullException("target");
        // Here a null signature means the parameterless overload, not inference from the
        // arguments.
        return Invoke(target.GetType(), target, method, signature ?? Type.EmptyTypes, args);
    }

    public static object CallStatic(Type type, string method, params object[] args)
    {
        if (type == null) throw new ArgumentNullException("type");
        return Invoke(type, null, method, null, args);
    }

    public static object CallStatic(Type type, string method, Type[] signature, params object[] args)
    {
        if (type == null) throw new ArgumentNullException("type");
        return Invoke(type, null, method, signature ?? Type.EmptyTypes, args);
    }

    public static object CallStatic(string typeName, string method, params object[] args)
    {
        return Invoke(RequireType(typeName), null, method, null, args);
    }

    /// <summary>Builds an object through any instance constructor of the type, public or not; the type has
    /// to be in the caller's reach.</summary>
    public static object New(Type type, params object[] args)
    {
        if (type == null) throw new ArgumentNullException("type");
        string caller = ModLoader.CallingModId();
        // Only the type itself is checked; the chosen constructor is not checked separately.
        Require(type, caller, type.FullName);
        ConstructorInfo[] candidates = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        // The label reads like "Ns.Type..ctor" in messages.
        ConstructorInfo chosen = (ConstructorInfo)ChooseOverload(candidates, args, type.FullName + "..ctor");
        return Unwrap(() => chosen.Invoke(args));
    }

    public static object New(string typeName, params object[] args) { return New(RequireType(typeName), args); }

    // ------------------------------ delegates ------------------------------

    /// <summary>A delegate for an instance method by name, matched by the delegate type's parameters, without
    /// the reflection at every call. The method lookup is cached; the declaring type has to be in the
    /// caller's reach.</summary>
    public static TDelegate Method<TDelegate>(object target, string method) where TDelegate : Delegate
    {
        if (target == null) throw new ArgumentNullException("target");
        MethodInfo found = FindBySignature(target.GetType(), method, DelegateParameters<TDelegate>(), false);
        // Only parameter types are matched. CreateDelegate rejects a method whose return type does
        // not fit the delegate.
        return (TDelegate)(object)Delegate.CreateDelegate(typeof(TDelegate), target, found);
    }

    /// <summary>A delegate for a static method by name, no instance behind it.</summary>
    public static TDelegate StaticMethod<TDelegate>(Type type, string method) where TDelegate : Delegate
    {
        if (type == null) throw new ArgumentNullException("type");
        MethodInfo found = FindBySignature(type, method, DelegateParameters<TDelegate>(), true);
        return (TDelegate)(object)Delegate.CreateDelegate(typeof(TDelegate), found);
    }

    public static TDelegate StaticMethod<TDelegate>(string typeName, string method) where TDelegate : Delegate
    {
        return StaticMethod<TDelegate>(RequireType(typeName), method);
    }

    // ------------------------------ harmony ------------------------------

    /// <summary>The method itself, for the <c>TargetMethod</c> of a Harmony prefix or postfix. Resolved within
    /// the calling mod's reach; with several overloads the parameter types have to be given.</summary>
    public static MethodBase Target(Type type, string method, Type[] signature = null)
    {
        if (type == null) throw new ArgumentNullException("type");
        string caller = ModLoader.CallingModId();
        // Static and instance methods both count here, including those inherited from base types.
        List<MethodInfo> named = MethodsNamed(type, method).ToList();
        if (named.Count == 0) throw Missing(type, method);
        MethodInfo found;
        if (signature != null)
        {
            // The first exact match wins, with the most derived type first.
            found = named.FirstOrDefault(m => ParametersMatch(m.GetParameters(), signature));
            if (found == null)
                throw new ModReflectAccessException(type.FullName + "." + method + " has no overload (" + string.Join(", ", signature.Select(t => t.Name)) + ")");
        }
        else
        {
            if (named.Count > 1)
                throw new ModReflectAccessException(string.Format("{0}.{1} has {2} overloads; pass their parameter types", type.FullName, method, named.Count));
            found = named[0];
        }
        // Scope is judged by the type that declares the method, not by the type passed in, so an
        // inherited member is allowed or refused by where it was written.
        Require(found.DeclaringType, caller, type.FullName + "." + method);
        return found;
    }

    public static MethodBase Target(string typeName, string method, Type[] signature = null)
    {
        return Target(RequireType(typeName), method, signature);
    }

    // ------------------------------ resolution ------------------------------

    static object ReadMember(Type type, object instance, string member)
    {
        string caller = ModLoader.CallingModId();
        MemberInfo found = FindValueMember(type, member) ?? throw Missing(type, member);
        // As with methods, the declaring type decides reach, even when the member was looked up
        // through a derived type.
        Require(found.DeclaringType, caller, type.FullName + "." + member);
        FieldInfo field = found as FieldInfo;
        if (field != null) return field.GetValue(instance);
        PropertyInfo property = (PropertyInfo)found;
        if (!property.CanRead) throw new ModReflectAccessException(type.FullName + "." + member + " is write-only");
        return Unwrap(() => property.GetValue(instance));
    }

    static void WriteMember(Type type, object instance, string member, object value)
    {
        string caller = ModLoader.CallingModId();
        MemberInfo found = FindValueMember(type, member) ?? throw Missing(type, member);
        Require(found.DeclaringType, caller, type.FullName + "." + member);
        FieldInfo field = found as FieldInfo;
        if (field != null)
        {
            // IsInitOnly is a readonly field and IsLiteral a const. Neither is ever written
            // through here.
            if (field.IsInitOnly || field.IsLiteral)
                throw new ModReflectAccessException(type.FullName + "." + member + " is read-only");
            field.SetValue(instance, value);
            return;
        }

        PropertyInfo property = (PropertyInfo)found;
        if (!property.CanWrite) throw new ModReflectAccessException(type.FullName + "." + member + " is read-only");
        Unwrap(() => { property.SetValue(instance, value); return null; });
    }

    /// <summary>A field, and failing that a parameterless property, of the type or one it inherits.</summary>
    static MemberInfo FindValueMember(Type type, string member)
    {
        if (string.IsNullOrEmpty(member)) return null;
        // Results are cached per concrete type and name, including misses stored as null, so
        // repeat lookups skip the base-type walk. Scope is not part of the cache; callers check it
        // on each use.
        lock (valueMembers)
        {
            if (!valueMembers.TryGetValue(type, out Dictionary<string, MemberInfo> byName))
                valueMembers[type] = byName = new Dictionary<string, MemberInfo>();
            if (byName.TryGetValue(member, out MemberInfo cached)) return cached;
            MemberInfo found = null;
            for (Type current = type; current != null && found == null; current = current.BaseType)
            {
                // On each level a field wins over a property of the same name, and the most
                // derived level wins. Indexers are excluded.
                found = current.GetField(member, Declared) as MemberInfo
                        ?? current.GetProperties(Declared).FirstOrDefault(p => p.Name == member && p.GetIndexParameters().Length == 0);
            }
            byName[member] = found;
            return found;
        }
    }

    static object Invoke(Type type, object instance, string method, Type[] signature, object[] args)
    {
        string caller = ModLoader.CallingModId();
        // Passing null as the whole params array becomes a call with no arguments. A single null
        // argument has to be passed as new object[] { null }.
        args = args ?? new object[0];
        MethodInfo chosen;
        if (signature != null) chosen = FindBySignature(type, method, signature, instance == null, caller);
        else
        {
            // A null instance means static, so only methods of the matching kind are candidates.
            List<MethodInfo> candidates = MethodsNamed(type, method).Where(m => m.IsStatic == (instance == null)).ToList();
            if (candidates.Count == 0) throw Missing(type, method);
            chosen = (MethodInfo)ChooseOverload(candidates.ToArray(), args, type.FullName + "." + method);
            Require(chosen.DeclaringType, caller, type.FullName + "." + method);
        }

        return Unwrap(() => chosen.Invoke(instance, args));
    }

    static MethodInfo FindBySignature(Type type, string method, Type[] signature, bool isStatic, string caller = null)
    {
        caller = caller ?? ModLoader.CallingModId();
        // The key records the static or instance choice, so "Add(System.Int32)S" and
        // "Add(System.Int32)I" are cached apart. The scope check runs after the cache on every
        // call, because the cache is shared by all callers and holds unscoped results, including
        // misses stored as null.
        string signatureKey = method + "(" + string.Join(",", signature.Select(t => t.FullName)) + ")" + (isStatic ? "S" : "I");
        MethodInfo found;
        lock (methodsBySignature)
        {
            if (!methodsBySignature.TryGetValue(type, out Dictionary<string, MethodInfo> bySignature))
                methodsBySignature[type] = bySignature = new Dictionary<string, MethodInfo>();
            if (!bySignature.TryGetValue(signatureKey, out found))
            {
                found = MethodsNamed(type, method).FirstOrDefault(m =>
                    m.IsStatic == isStatic && ParametersMatch(m.GetParameters(), signature));
                bySignature[signatureKey] = found;
            }
        }

        if (found == null)
            throw new ModReflectAccessException(type.FullName + "." + method + "(" + string.Join(", ", signature.Select(t => t.Name)) + ") does not exist" + (isStatic ? " as a static method" : ""));
        Require(found.DeclaringType, caller, type.FullName + "." + method);
        return found;
    }

    /// <summary>Public and non-public, instance and static, across the whole inheritance chain, each signature once, the most derived first.</summary>
    static IEnumerable<MethodInfo> MethodsNamed(Type type, string method)
    {
        if (string.IsNullOrEmpty(method)) yield break;
        HashSet<string> seen = new HashSet<string>();
        for (Type t = type; t != null; t = t.BaseType)
            foreach (MethodInfo candidate in t.GetMethods(Declared))
            {
                if (candidate.Name != method) continue;
                // The key is the static flag plus the parameter types, without the return type. An
                // override or a hiding method and the base one share a key, so only the most
                // derived one is yielded.
                string sig = (candidate.IsStatic ? "S" : "I") + string.Join(",", candidate.GetParameters().Select(p => p.ParameterType.FullName));
                if (seen.Add(sig)) yield return candidate;
            }
    }

    static MethodBase ChooseOverload(MethodBase[] candidates, object[] args, string what)
    {
        // Params arrays are not expanded and optional parameters are not filled in, so the count
        // must match exactly. M(int, params string[]) needs two arguments, the second a string[].
        List<MethodBase> withCount = candidates.Where(m => m.GetParameters().Length == args.Length).ToList();
        if (withCount.Count == 0) throw new ModReflectAccessException(string.Format("{0} has no overload with {1} parameter(s)", what, args.Length));
        // A single overload with the right count is taken without checking types. Wrong argument
        // types then fail inside Invoke.
        if (withCount.Count == 1) return withCount[0];
        // The exact pass runs first, so an int argument picks M(int) over M(object), where both
        // would fit.
        List<MethodBase> exact = withCount.Where(m => ArgumentsMatch(m.GetParameters(), args, true)).ToList();
        if (exact.Count == 1) return exact[0];
        List<MethodBase> fits = withCount.Where(m => ArgumentsMatch(m.GetParameters(), args, false)).ToList();
        if (fits.Count == 1) return fits[0];
        if (fits.Count == 0)
            throw new ModReflectAccessException(what + ": no overload accepts (" + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)) + ")");
        throw new ModReflectAccessException(string.Format("{0}: {1} overloads accept these arguments; pass their parameter types", what, fits.Count));
    }

    static bool ArgumentsMatch(ParameterInfo[] parameters, object[] args, bool exact)
    {
        for (int i = 0; i < parameters.Length; i++)
        {
            Type itemtype = parameters[i].ParameterType;
            // Ref and out parameters are matched by their element type. Invoke writes the out
            // values back into the args array the caller passed.
            if (itemtype.IsByRef) itemtype = itemtype.GetElementType();
            object itemobject = args[i];
            if (itemobject == null)
            {
                // Null fits any reference type or Nullable<T>, never a plain value type.
                if (itemtype.IsValueType && Nullable.GetUnderlyingType(itemtype) == null) return false;
                continue;
            }

            if (exact ? itemtype != itemobject.GetType() : !itemtype.IsInstanceOfType(itemobject)) return false;
        }
        return true;
    }

    static bool ParametersMatch(ParameterInfo[] parameters, Type[] signature)
    {
        if (parameters.Length != signature.Length) return false;
        for (int i = 0; i < parameters.Length; i++)
            if (parameters[i].ParameterType != signature[i]) return false;
        return true;
    }

    static Type[] DelegateParameters<TDelegate>() where TDelegate : Delegate
    {
        // Delegate itself satisfies the constraint but has no Invoke, so it lands here.
        MethodInfo invoke = typeof(TDelegate).GetMethod("Invoke") ?? throw new ArgumentException(typeof(TDelegate).Name + " is not a delegate type");
        return invoke.GetParameters().Select(p => p.ParameterType).ToArray();
    }

    static Type RequireType(string typeName)
    {
        return FindType(typeName) ?? throw new ModReflectAccessException("no type '" + typeName + "' in the game, this mod or its prerequisites");
    }

    static T Convert<T>(object value, string member)
    {
        if (value == null) return default(T);
        if (value is T typed) return typed;
        throw new ModReflectAccessException(member + " holds a " + value.GetType().Name + ", not a " + typeof(T).Name);
    }

    static ModReflectAccessException Missing(Type type, string member)
    {
        return new ModReflectAccessException(type.FullName + " has no member '" + member + "' (looked on the type and its base types)");
    }

    /// <summary>Rethrows the exception the member itself threw instead of the reflection's own wrapper.</summary>
    static object Unwrap(Func<object> invoke)
    {
        try { return invoke(); }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            // Throw keeps the original stack trace. The throw after it never runs, but the
            // compiler needs it because it cannot see that Throw does not return.
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            // Never reached; it only satisfies the compiler.
            throw;
        }
    }

    static void Require(Type declaring, string caller, string what)
    {
        if (InScope(declaring, caller, out string blockedReason))
            return;

        string message = what + " is out of reach for " + (caller != null ? "mod '" + caller + "'" : "code that belongs to no mod") + ": " + blockedReason;
        // Logged once per caller and member, but thrown on every refusal. Code with no mod logs
        // under the key "|what".
        if (logged.Add(caller + "|" + what)) Debug.LogWarning("[ModReflect] " + message);
        throw new ModReflectAccessException(message);
    }

    // ------------------------------ the calling mod's reach ------------------------------

    /// <summary>Could the calling mod refer to this type directly: the game itself, one of its own, one of
    /// its running prerequisites or an allowed engine namespace. Inside the game, the mod loader and trust
    /// layer types and the Easy Save types stay out of reach.</summary>
    static bool InScope(Type type, string caller, out string why)
    {
        why = null;
        if (type == null) { why = "no declaring type"; return false; }
        Type owner = type;
        while (owner.DeclaringType != null) owner = owner.DeclaringType;

        Assembly assembly = type.Assembly;
        if (IsGameAssembly(assembly))
        {
            // Only global-namespace game types are matched against the guard list. A namespaced
            // type with the same name is not blocked.
            if (string.IsNullOrEmpty(owner.Namespace) && ModScanner.GuardTypes.Contains(owner.Name))
            { why = owner.Name + " is part of the mod loader and trust layer"; return false; }
            // ES3, the save-file library, lives in the game assembly but gives raw file access.
            if (string.IsNullOrEmpty(owner.Namespace) && owner.Name.StartsWith("ES3", StringComparison.Ordinal))
            { why = "Easy Save types are raw file tools; use ModHelper.SetModData or the ModData file helpers"; return false; }
            return true;
        }

        if (IsAllowedEngineType(type)) return true;

        string ownerId = ModLoader.ModIdOfAssembly(assembly);
        // With no calling mod, only game and engine types are in reach.
        if (caller != null && ownerId != null)
        {
            if (ownerId == caller) return true;
            LoadedMod at = ModLoader.Mods.Find(m => m.Manifest.ID == caller);
            LoadedMod to = ModLoader.Mods.Find(m => m.Manifest.ID == ownerId);
            // Only direct, running prerequisites count. If A lists B and B lists C, A still cannot
            // reach C's types.
            if (at != null && to != null && to.Assembly != null && at.Manifest.Prerequisites.Contains(ownerId)) return true;
        }

        if (ownerId != null)
        {
            why = caller != null
                ? "it belongs to mod '" + ownerId + "', which is not a prerequisite of '" + caller + "'"
                : "it belongs to mod '" + ownerId + "' and the caller is not a mod";
            return false;
        }

        why = assembly.GetName().Name + " is an engine or system assembly; mods may only reflect into the game, themselves, their prerequisites and the UI namespaces (" + string.Join(", ", ModScanner.ReflectionAllowedExternalPrefixes.Select(p => p.TrimEnd('.'))) + ")";
        return false;
    }

    static bool IsGameAssembly(Assembly assembly)
    {
        string name = assembly.GetName().Name;
        return name == "Assembly-CSharp" || name == "Assembly-CSharp-firstpass";
    }

    static bool IsAllowedEngineType(Type type)
    {
        Type owner = type;
        while (owner.DeclaringType != null) owner = owner.DeclaringType;
        if (string.IsNullOrEmpty(owner.Namespace)) return false;
        // The trailing dot lets a prefix such as "Foo." match the namespace "Foo" itself and
        // "Foo.Baz", but not "FooBar".
        string name = owner.Namespace + ".";
        return ModScanner.ReflectionAllowedExternalPrefixes.Any(prefix => name.StartsWith(prefix, StringComparison.Ordinal));
    }

    static bool IsRunningPrerequisite(string caller, string modId)
    {
        if (caller == null) return false;
        LoadedMod at = ModLoader.Mods.Find(m => m.Manifest.ID == caller);
        LoadedMod to = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
        return at != null && to != null && to.Assembly != null && at.Manifest.Prerequisites.Contains(modId);
    }

    static IEnumerable<Assembly> GameAssemblies()
    {
        return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && IsGameAssembly(a));
    }

    /// <summary>Every assembly the mod could already refer to: the game, its own, and its running prerequisites.</summary>
    static IEnumerable<Assembly> ScopeAssemblies(string caller)
    {
        foreach (Assembly assembly in GameAssemblies()) yield return assembly;
        if (caller == null) yield break;
        LoadedMod own = ModLoader.Mods.Find(m => m.Manifest.ID == caller);
        if (own == null) yield break;
        foreach (Assembly assembly in ModAssemblies(own)) yield return assembly;
        foreach (string prerequisite in own.Manifest.Prerequisites)
        {
            LoadedMod other = ModLoader.Mods.Find(m => m.Manifest.ID == prerequisite);
            if (other == null || other.Assembly == null) continue;
            foreach (Assembly assembly in ModAssemblies(other)) yield return assembly;
        }
    }

    /// <summary>Every loaded assembly that belongs to the mod: its main assembly and any the loader attributes
    /// to it; dynamic assemblies are skipped.</summary>
    static List<Assembly> ModAssemblies(LoadedMod mod)
    {
        List<Assembly> assemblies = new List<Assembly>();
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.IsDynamic) continue;
            // Assemblies the loader attributes to the mod count as its own, not just its main one.
            if (assembly == mod.Assembly || ModLoader.ModIdOfAssembly(assembly) == mod.Manifest.ID)
                assemblies.Add(assembly);
        }
        return assemblies;
    }

    static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try { return assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
    }

    /// <summary>The lookups the scope refused this session, for the report; the log already names each one at the moment it happens.</summary>
    public static string Describe()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine("ModReflect: " + logged.Count + " refused lookup(s) this session");
        // Each entry reads "caller: member". A caller that is not a mod leaves the part before the
        // colon empty.
        foreach (string line in logged) text.AppendLine("  " + line.Replace("|", ": "));
        return text.ToString();
    }
}

/// <summary>Raised when a lookup fails or is refused.</summary>
public sealed class ModReflectAccessException : Exception
{
    public ModReflectAccessException(string message) : base(message) { }
}
