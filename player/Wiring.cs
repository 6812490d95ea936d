// The start: what the Unity editor's inspector did for a scene. One reflective helper fills the null inspector fields
// of the game's components with the plainest object that works: a child of the right kind named after the field, a
// blank sprite, an empty list, or the scene's instance of a game component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>What one scene build has made so far: its game components by type, and where new objects go.</summary>
public sealed class SceneContext
{
    public readonly Dictionary<Type, Component> instances = new Dictionary<Type, Component>();
    public readonly List<Component> pending = new List<Component>();
    /// <summary>Parent of game components created on demand that draw UI.</summary>
    public Transform uiRoot;
    /// <summary>Parent of game components created on demand that draw nothing.</summary>
    public Transform systemsRoot;
    /// <summary>Inactive holder for prefab templates made for *Prefab fields.</summary>
    public Transform prefabHolder;
    /// <summary>Fields left as the scene left them (type, field): the code makes them itself when they are empty.</summary>
    public readonly HashSet<(Type, string)> skip = new HashSet<(Type, string)> { (typeof(CustomUIManager), "overlayCanvas"), (typeof(CustomUICanvasAnchor), "customRoot") };

    /// <summary>Adds a game component on a new object (under parent) and records it.</summary>
    public T Add<T>(Transform parent = null, string objectName = null) where T : Component => (T)Add(typeof(T), parent, objectName);

    public Component Add(Type t, Transform parent = null, string objectName = null)
    {
        RectTransform rt = parent != null ? Ui.Fill(parent, objectName ?? t.Name) : (RectTransform)new GameObject(objectName ?? t.Name, typeof(RectTransform)).transform;
        return AddTo(rt.gameObject, t);
    }

    /// <summary>Adds a game component to an existing object and records it.</summary>
    public T AddTo<T>(GameObject go) where T : Component => (T)AddTo(go, typeof(T));

    public Component AddTo(GameObject go, Type t)
    {
        Component c = go.GetComponent(t) ?? go.AddComponent(t);
        Record(c);
        return c;
    }

    public void Record(Component c)
    {
        if (c == null) return;
        if (!instances.ContainsKey(c.GetType())) instances[c.GetType()] = c;
        pending.Add(c);
    }

    public T Get<T>() where T : Component => (T)Find(typeof(T));

    /// <summary>The scene's instance of t (or of a subclass), else a live one from an earlier scene.</summary>
    public Component Find(Type t)
    {
        if (instances.TryGetValue(t, out Component c) && c != null) return c;
        foreach (var kv in instances) if (t.IsAssignableFrom(kv.Key) && kv.Value != null) return kv.Value;
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(t, true))
            if (o is Component found) return found;
        return null;
    }
}

public static class Wiring
{
    static Assembly game;

    /// <summary>The game's own assembly (Assembly-CSharp).</summary>
    public static Assembly Game
    {
        get
        {
            if (game == null) game = Assembly.Load("Assembly-CSharp");
            return game;
        }
    }

    public static IEnumerable<Type> GameTypes()
    {
        try { return Game.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
    }

    static bool IsGame(Type t) => t.Assembly == Game;

    /// <summary>Concrete MonoBehaviour types of the game that derive from the given base (a generic definition is allowed).</summary>
    public static List<Type> ConcreteSubclasses(Type baseType)
    {
        var list = new List<Type>();
        foreach (Type t in GameTypes())
        {
            if (t.IsAbstract || t.ContainsGenericParameters || !typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
            if (Derives(t, baseType)) list.Add(t);
        }
        return list.OrderBy(t => t.Name, StringComparer.Ordinal).ToList();
    }

    static bool Derives(Type t, Type baseType)
    {
        for (Type b = t.BaseType; b != null; b = b.BaseType)
        {
            if (b == baseType) return true;
            if (baseType.IsGenericTypeDefinition && b.IsGenericType && b.GetGenericTypeDefinition() == baseType) return true;
        }
        return false;
    }

    /// <summary>The inspector-visible fields: public or [SerializeField], not static, not [NonSerialized].</summary>
    public static IEnumerable<FieldInfo> InspectorFields(Type t)
    {
        var seen = new HashSet<string>();
        for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
        {
            foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral || f.Name.StartsWith("<")) continue;
                if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                if (seen.Add(f.Name)) yield return f;
            }
        }
    }

    /// <summary>Fills every pending component of the scene, and the components made for it, until nothing is left.</summary>
    public static void FillAll(SceneContext ctx)
    {
        var done = new HashSet<Component>();
        while (ctx.pending.Count > 0)
        {
            Component c = ctx.pending[0];
            ctx.pending.RemoveAt(0);
            if (c == null || !done.Add(c)) continue;
            Fill(c, ctx, false);
        }
    }

    /// <summary>Fills the null inspector fields of one component. In a prefab template, game components are not looked up.</summary>
    public static void Fill(Component c, SceneContext ctx, bool prefab)
    {
        if (c == null || !IsGame(c.GetType())) return;
        FillObject(c, c.GetType(), Container(c, ctx) ?? c.transform, ctx, prefab);
    }

    /// <summary>Names of the GameObject field that is a manager's own panel: its other parts sit inside it.</summary>
    static readonly string[] ContainerNames = { "panel", "ui", "UI", "uiPanel", "panelObject", "uiObject", "root" };

    /// <summary>
    /// Panel names the game opens over the counter (the calendar and morning report, the dialogue settings, the
    /// phone, the log, the news...): made as a window at the top of the screen, below the props along the top and
    /// clear of the dialogue bubbles on the left. (MapUIManager.mapPanel is not one: the map shows TransitUI's root
    /// instead, and the parts made for the manager show without the map.)
    /// </summary>
    static readonly string[] WindowNames = { "UIPanel", "optionPanel", "phonePanel", "uiGameObject" };

    /// <summary>The manager's panel (its `panel`/`UIPanel`/... GameObject field), or null.</summary>
    public static GameObject PanelOf(Component c)
    {
        if (c == null) return null;
        foreach (string name in ContainerNames.Concat(WindowNames))
            if (InspectorFields(c.GetType()).FirstOrDefault(x => x.Name == name && x.FieldType == typeof(GameObject))?.GetValue(c) is GameObject go && go != null) return go;
        return null;
    }

    /// <summary>
    /// The component's panel (a GameObject field such as `panel` or `ui`), made when empty: a hidden full-size rect
    /// (a window for WindowNames) with a background that takes the clicks while it shows. The component's other parts are made inside it.
    /// </summary>
    static Transform Container(Component c, SceneContext ctx)
    {
        foreach (string name in ContainerNames.Concat(WindowNames))
        {
            FieldInfo f = InspectorFields(c.GetType()).FirstOrDefault(x => x.Name == name && x.FieldType == typeof(GameObject));
            if (f == null || ctx.skip.Contains((f.DeclaringType, f.Name))) continue;
            var existing = f.GetValue(c) as GameObject;
            if (existing != null) return existing.transform;
            RectTransform rt = WindowNames.Contains(name) ? Ui.Rect(c.transform, name, 360f, 40f, 1200f, 800f) : Ui.Fill(c.transform, name);
            Image bg = rt.gameObject.AddComponent<Image>();
            bg.color = new Color(0.1f, 0.1f, 0.12f, 0.9f);
            bg.raycastTarget = true;
            rt.gameObject.SetActive(false);
            f.SetValue(c, rt.gameObject);
            return rt;
        }
        return null;
    }

    static void FillObject(object target, Type type, Transform holder, SceneContext ctx, bool prefab)
    {
        foreach (FieldInfo f in InspectorFields(type))
        {
            object value;
            try { value = f.GetValue(target); } catch { continue; }
            if (value is UnityEngine.Object uo ? uo != null : value != null) continue;
            if (ctx.skip.Contains((f.DeclaringType, f.Name))) continue;
            object made = IndexedList(f, holder, ctx, prefab, target) ?? Make(f.FieldType, f.Name, holder, ctx, prefab, target);
            if (made != null) f.SetValue(target, made);
        }
    }

    /// <summary>
    /// Inspector lists the game indexes by a value it writes elsewhere, with the entries that needs (each a hidden
    /// child): CigaretteUI and StampUI from InsCigaretteHelper's and InsStampHelper's *_COUNT (the box takes the
    /// colour roll 1..4); InjectorUI from InsInjectorHelper (indicator up to 3, colour 0..1, broken body 1..3);
    /// RibwichUI from RibwichHelper (bun and pickles 0..1, wrap 0..2, logos 0..INCORRECT_*_LOGO_COUNT); AppHandUI
    /// by its three conditions, two addons and three interfaces; the dialogue managers' choice bubbles (a line has
    /// up to 4 choices in the store and phone dialogues); ScratcherUIManager's three scratch inputs.
    /// </summary>
    static readonly Dictionary<(Type type, string field), int> ListCounts = new Dictionary<(Type, string), int>
    {
        { (typeof(CigaretteUI), "seals"), 2 }, { (typeof(CigaretteUI), "letterings"), 8 }, { (typeof(CigaretteUI), "logos"), 5 }, { (typeof(CigaretteUI), "boxes"), 5 },
        { (typeof(StampUI), "seals"), 2 }, { (typeof(StampUI), "letterings"), 9 }, { (typeof(StampUI), "logos"), 6 }, { (typeof(StampUI), "chips"), 4 },
        { (typeof(InjectorUI), "display"), 4 }, { (typeof(InjectorUI), "color"), 2 }, { (typeof(InjectorUI), "broken"), 3 },
        { (typeof(RibwichUI), "topBun"), 2 }, { (typeof(RibwichUI), "wrap"), 3 }, { (typeof(RibwichUI), "pickles"), 2 }, { (typeof(RibwichUI), "davreLogo"), 8 }, { (typeof(RibwichUI), "ribwichLogo"), 4 },
        { (typeof(AppHandUI), "*Hands"), 3 }, { (typeof(AppHandUI), "*Addons"), 2 }, { (typeof(AppHandUI), "*Interfaces"), 3 },
        { (typeof(DialogUIManager), "dialogChoiceBubbles"), 4 }, { (typeof(DialoguePhoneUIManager), "dialogChoiceBubbles"), 4 },
        { (typeof(ScratcherUIManager), "scratchInputs"), 3 },
    };

    static object IndexedList(FieldInfo f, Transform holder, SceneContext ctx, bool prefab, object owner)
    {
        if (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) return null;
        Type item = f.FieldType.GetGenericArguments()[0];
        int count = ListCounts.Where(kv => kv.Key.type == f.DeclaringType && (kv.Key.field == f.Name
            || kv.Key.field[0] == '*' && f.Name.EndsWith(kv.Key.field.Substring(1)))).Select(kv => kv.Value).FirstOrDefault();
        if (count == 0 || !(item == typeof(GameObject) || typeof(Component).IsAssignableFrom(item))) return null;
        var list = (IList)Activator.CreateInstance(f.FieldType);
        for (int i = 0; i < count; i++)
        {
            GameObject go = Child(holder, f.Name + i).gameObject;
            go.SetActive(false);
            if (item == typeof(GameObject)) { list.Add(go); continue; }
            list.Add(IsGame(item) ? Part(go, item, ctx, prefab) : go.AddComponent(item));
        }
        return list;
    }

    /// <summary>A game component made for one field: in a scene it is recorded (and filled with the scene), in a prefab filled at once.</summary>
    static Component Part(GameObject go, Type t, SceneContext ctx, bool prefab)
    {
        if (!prefab) return ctx.AddTo(go, t);
        Component c = go.AddComponent(t);
        Fill(c, ctx, true);
        return c;
    }

    static object Make(Type ft, string name, Transform holder, SceneContext ctx, bool prefab, object owner)
    {
        if (ft == typeof(string)) return "";
        if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
        if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
        if (ft == typeof(GameObject))
        {
            if (name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase))
                return Prefabs.ForField(owner.GetType(), name, ctx);
            // A layout group the game fills with rows (LabelerUIManager.verticalLayoutGroup) shows with its panel.
            if (name.EndsWith("LayoutGroup", StringComparison.Ordinal)) return Host(holder, name).gameObject;
            var go = Child(holder, name).gameObject;
            go.SetActive(false);
            return go;
        }
        if (ft == typeof(Sprite)) return Ui.BlankSprite(name);
        if (ft == typeof(Transform) || ft == typeof(RectTransform)) return Host(holder, name);
        if (ft == typeof(Image)) { var img = Child(holder, name).gameObject.AddComponent<Image>(); img.raycastTarget = false; return img; }
        if (ft == typeof(RawImage)) { var img = Child(holder, name).gameObject.AddComponent<RawImage>(); img.raycastTarget = false; return img; }
        if (ft == typeof(TextMeshProUGUI) || ft == typeof(TMP_Text))
        {
            var t = Child(holder, name).gameObject.AddComponent<TextMeshProUGUI>();
            t.raycastTarget = false;
            return t;
        }
        if (ft == typeof(Button)) return Ui.MakeButton(Child(holder, name), "");
        if (ft == typeof(Toggle)) return Ui.MakeToggle(Child(holder, name), "");
        if (ft == typeof(TMP_Dropdown)) return Ui.MakeDropdown(Child(holder, name));
        if (ft == typeof(TMP_InputField)) return Ui.MakeInput(Child(holder, name));
        if (ft == typeof(Slider)) return Ui.MakeSlider(Child(holder, name));
        if (ft == typeof(ScrollRect)) return Ui.MakeScroll(Host(holder, name));
        if (ft == typeof(Scrollbar)) return Ui.MakeScrollbar(Child(holder, name));
        if (ft == typeof(Canvas))
        {
            var rt = Ui.Fill(holder, name);
            var canvas = rt.gameObject.AddComponent<Canvas>();
            rt.gameObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }
        if (typeof(Component).IsAssignableFrom(ft))
        {
            if (ft.IsAbstract || ft.ContainsGenericParameters) return null;
            if (IsGame(ft))
            {
                if (!typeof(MonoBehaviour).IsAssignableFrom(ft)) return null;
                // A part the owner has several of (small and large views, client/player/sec bubbles) is its own child.
                if (InspectorFields(owner.GetType()).Count(x => x.FieldType == ft) > 1)
                {
                    return Part(Child(holder, name).gameObject, ft, ctx, prefab);
                }
                if (prefab) return null;
                Component existing = ctx.Find(ft);
                if (existing != null) return existing;
                Transform parent = IsUi(ft) ? ctx.uiRoot : ctx.systemsRoot;
                return ctx.Add(ft, parent != null ? parent : holder);
            }
            // A Febucci typewriter types the TMP_Text on its own object: the owner's text field declared before it.
            if (typeof(Febucci.UI.Core.TypewriterCore).IsAssignableFrom(ft))
            {
                TMP_Text text = InspectorFields(owner.GetType()).TakeWhile(x => x.Name != name)
                    .Select(x => x.GetValue(owner) as TMP_Text).LastOrDefault(x => x != null);
                if (text != null) return text.gameObject.AddComponent(ft);
            }
            // A sound sits beside its owner, not in the owner's hidden panel: the game plays them with the panel shut.
            if (ft == typeof(AudioSource) && owner is Component oc) holder = oc.transform;
            return Child(holder, name).gameObject.AddComponent(ft);
        }
        if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsClass && IsGame(ft)
            && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
        {
            object inner = Activator.CreateInstance(ft);
            // A serialized plain class (e.g. a checkbox row) keeps its parts under one child named after the field.
            if (InspectorFields(ft).Any(f => typeof(Component).IsAssignableFrom(f.FieldType)))
                FillObject(inner, ft, Child(holder, name), ctx, prefab);
            return inner;
        }
        return null;
    }

    /// <summary>A game component draws UI when any of its fields is an engine UI part.</summary>
    static bool IsUi(Type t)
    {
        return InspectorFields(t).Any(f => typeof(Graphic).IsAssignableFrom(f.FieldType) || typeof(Selectable).IsAssignableFrom(f.FieldType)
            || f.FieldType == typeof(RectTransform) || f.FieldType == typeof(GameObject));
    }

    /// <summary>A new rect child, placed in a column of 36 px rows so siblings don't overlap.</summary>
    public static RectTransform Child(Transform holder, string name)
    {
        SlotOf(holder, out int slot);
        float x = 8f + (slot / 24) * 200f, y = 8f + (slot % 24) * 36f;
        return Ui.Rect(holder, name, x, y, 190f, 32f);
    }

    /// <summary>A new rect child for content built at runtime (hosts, scroll views): a large area right of the column.</summary>
    public static RectTransform Host(Transform holder, string name)
    {
        SlotOf(holder, out int slot, hosts);
        return Ui.Rect(holder, name, 420f, 8f + slot * 310f, 1100f, 300f);
    }

    static readonly Dictionary<Transform, int> counters = new Dictionary<Transform, int>();
    static readonly Dictionary<Transform, int> hosts = new Dictionary<Transform, int>();
    static void SlotOf(Transform holder, out int slot, Dictionary<Transform, int> table = null)
    {
        table = table ?? counters;
        if (holder == null) { slot = 0; return; }
        table.TryGetValue(holder, out slot);
        table[holder] = slot + 1;
    }

    /// <summary>Forgets the layout counters of objects from earlier scenes.</summary>
    public static void ResetLayout()
    {
        counters.Clear();
        hosts.Clear();
    }

    /// <summary>Reads an inspector field the game keeps private ([SerializeField]), as the inspector does.</summary>
    public static T Get<T>(object target, string field) where T : class
    {
        if (target == null) return null;
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(target) as T;
    }
}
