// The host's typed commands: call, show, set, click, reached by reflection the way a button or a
// slider wired in the scene reaches the game's components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Turns the host's text commands into reflection over the searched assemblies. Resolve walks a
/// dotted path from a type to a live object and its members, Convert parses argument text into a
/// parameter's type, Call picks an overload and invokes it, Set writes a field or property, Click
/// fires a button's onClick, and Show renders any value as indented text.
/// </summary>
public static class Commands
{
    /// <summary>
    /// NonPublic is included so lookups also find private members; Open narrows call and set back
    /// to public or serialized ones.
    /// </summary>
    private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
    /// <summary>
    /// Type lookups search, in this order, the host's own assembly, the assembly loaded by the name
    /// "Game", and UnityEngine's assembly.
    /// </summary>
    private static readonly Assembly[] assemblies = { typeof(Commands).Assembly, Assembly.Load("Game"), typeof(GameObject).Assembly };

    /// <summary>A type by full name, else by simple name: the global namespace first, then UnityEngine's, then the game's.</summary>
    public static Type FindType(string name)
    {
        // Every call lists all types of all three assemblies again, and Resolve may call this once
        // per prefix length.
        var all = assemblies.SelectMany(a => a.GetTypes()).ToList();
        // An exact full-name match wins. Otherwise non-nested types with that simple name are
        // ranked: no namespace 0, a UnityEngine namespace 1, anything else 2. OrderBy is stable,
        // so ties keep assembly order.
        var t = all.FirstOrDefault(x => x.FullName == name)
                ?? all.Where(x => x.Name == name && !x.IsNested)
                      .OrderBy(x => x.Namespace == null ? 0 : x.Namespace.StartsWith("UnityEngine") ? 1 : 2).FirstOrDefault();
        // Resolve relies on this ArgumentException to fall back to a shorter prefix.
        return t ?? throw new ArgumentException("no type " + name);
    }

    /// <summary>Resolves "Type.member.member": the live component (or singleton instance) then its members.</summary>
    public static object Resolve(string path, out object owner, out MemberInfo last, bool open = false)
    {
        // The longest prefix that names a type is used. For "A.B.C.x", "A.B.C.x" is tried first,
        // then "A.B.C". If that is a type, i becomes 3 and "x" is the first member.
        var parts = path.Split('.');
        int i = 1;
        Type type = null;
        for (int n = parts.Length; n >= 1 && type == null; n--)
        {
            // Only the single-part failure is rethrown, so an unknown first word reports "no
            // type".
            try { type = FindType(string.Join(".", parts.Take(n))); i = n; } catch (ArgumentException) { if (n == 1) throw; }
        }
        object cur = null;
        owner = null; last = null;
        // When the next part is a static member, the walk starts from its value with no owner.
        // Otherwise it starts from the type's live instance.
        if (i < parts.Length && type.GetMember(parts[i], All).Any(m => IsStatic(m)))
        {
            last = Open(type.GetMember(parts[i], All).First(IsStatic), open);
            owner = null;
            cur = Get(null, last);
            i++;
        }
        else
        {
            cur = Live(type);
            if (cur == null) throw new ArgumentException("no live " + type.Name);
        }
        for (; i < parts.Length; i++)
        {
            // The error names the part whose value was null.
            if (cur == null) throw new ArgumentException(parts[i - 1] + " is null");
            // A numeric part indexes any enumerable by position, so "X.items.2" is the third
            // element. Owner and member are cleared, so Set on such a path reports "cannot set".
            if (int.TryParse(parts[i], out var index) && cur is IEnumerable items)
            {
                cur = items.Cast<object>().ElementAt(index);
                owner = null; last = null;
                continue;
            }
            // Only fields and properties are walked, taking the first one found with that name.
            // With open, a member that is neither public nor a serialized field is refused.
            var m = Open(cur.GetType().GetMember(parts[i], All).FirstOrDefault(x => x is FieldInfo || x is PropertyInfo)
                    ?? throw new ArgumentException("no member " + parts[i] + " on " + cur.GetType().Name), open);
            // Set writes through this owner and member pair.
            owner = cur; last = m;
            cur = Get(cur, m);
        }
        return cur;
    }

    /// <summary>For call and set (open): only what a button or Unity's inspector reaches, a public member or a serialized field.</summary>
    private static MemberInfo Open(MemberInfo m, bool open) => !open || (m is FieldInfo f ? f.IsPublic || f.IsDefined(typeof(SerializeField)) : m is PropertyInfo p && p.GetGetMethod() != null)
        ? m : throw new ArgumentException("refused: " + m.Name + " is neither public nor a serialized field");

    /// <summary>
    /// A property counts as static by its getter, even a non-public one. A property with no getter
    /// counts as instance.
    /// </summary>
    private static bool IsStatic(MemberInfo m) => m is FieldInfo f ? f.IsStatic : m is PropertyInfo p ? (p.GetGetMethod(true)?.IsStatic ?? false) : m is MethodInfo mi && mi.IsStatic;
    /// <summary>
    /// Any member that is not a field is treated as a property.
    /// </summary>
    private static object Get(object o, MemberInfo m) => m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o);

    /// <summary>
    /// The scene's first component of the type from Engine.AllComponents comes first. Failing that,
    /// the first static non-method member named instance, Instance or _instance supplies the value.
    /// The result is null when neither exists.
    /// </summary>
    public static object Live(Type type)
    {
        if (typeof(Object).IsAssignableFrom(type))
        {
            var found = Engine.AllComponents(type, true).FirstOrDefault();
            if (found != null) return found;
        }
        foreach (var name in new[] { "instance", "Instance", "_instance" })
        {
            var m = type.GetMember(name, All).FirstOrDefault(IsStatic);
            if (m != null && !(m is MethodInfo)) return Get(null, m);
        }
        return null;
    }

    /// <summary>
    /// The checks run in order, so "null" reaches its own case only for types not matched earlier.
    /// For an int, "null" fails in ChangeType instead. Vectors take comma-separated invariant
    /// numbers, so "1.5,0,2" becomes Vector3(1.5, 0, 2). A Quaternion with four numbers is x,y,z,w;
    /// with three it is Euler angles.
    /// </summary>
    public static object Convert(string text, Type t)
    {
        if (t == typeof(string)) return text;
        if (t.IsEnum) return Enum.Parse(t, text, true);
        if (t == typeof(bool)) return bool.Parse(text);
        if (t == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        if (Nullable.GetUnderlyingType(t) is Type u) return Convert(text, u);
        if (t == typeof(Vector3)) { var v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); return new Vector3(v[0], v[1], v[2]); }
        if (t == typeof(Quaternion)) { var v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); return v.Length == 4 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(v[0], v[1], v[2]); }
        if (t == typeof(Vector2)) { var v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); return new Vector2(v[0], v[1]); }
        if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        if (text == "null") return null;
        // a value reached by a path: @Type.member.0...
        if (text.StartsWith("@")) return Resolve(text.Substring(1), out _, out _, true);
        // Array and List<T> items are separated by ';' and each is converted for the element type,
        // so "1;2;3" as int[] gives {1, 2, 3}. A list is built from the filled array through its
        // collection constructor.
        if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
        {
            var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            var values = text.Split(';').Select(x => Convert(x, et)).ToArray();
            var arr = Array.CreateInstance(et, values.Length);
            Array.Copy(values, arr, values.Length);
            return t.IsArray ? arr : Activator.CreateInstance(t, arr);
        }
        // a plain data object: "field=value,field=value", or "ConcreteType:field=value,..." for a base type
        if (t.IsClass && !typeof(Object).IsAssignableFrom(t))
        {
            // "Type:pairs" names a concrete type. An abstract type given text with no '=' treats
            // the whole text as the type name with no fields, so "Sword" becomes FindType("Sword")
            // and empty text.
            var colon = text.IndexOf(':');
            var concrete = t;
            if (colon > 0 || (!text.Contains('=') && t.IsAbstract))
            {
                concrete = FindType(colon > 0 ? text.Substring(0, colon) : text);
                text = colon > 0 ? text.Substring(colon + 1) : "";
            }
            // The object is built only if the concrete type fits t, has a parameterless
            // constructor, and the text is pairs or empty. Otherwise the text falls through to the
            // remaining cases.
            if (t.IsAssignableFrom(concrete) && concrete.GetConstructor(Type.EmptyTypes) != null && (text.Contains('=') || text.Length == 0))
            {
                var o = Activator.CreateInstance(concrete);
                // pairs split at the commas that start a "field=", so a vector's commas stay in its value
                foreach (var pair in System.Text.RegularExpressions.Regex.Split(text, ",(?=[^,=]+=)").Where(x => x.Length > 0))
                {
                    // Splitting at the first '=' only keeps any later '=' in the value.
                    // "pos=1,2,3" gives the name "pos" and the value "1,2,3".
                    var kv = pair.Split('=', 2);
                    // Unlike Resolve, only public instance members can be set here.
                    var member = concrete.GetMember(kv[0], BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x is FieldInfo || x is PropertyInfo)
                                 ?? throw new ArgumentException("no member " + kv[0] + " on " + concrete.Name);
                    // Values convert recursively, so a member may itself be a vector, a list or a
                    // nested object.
                    if (member is FieldInfo f) f.SetValue(o, Convert(kv[1], f.FieldType));
                    else ((PropertyInfo)member).SetValue(o, Convert(kv[1], ((PropertyInfo)member).PropertyType));
                }
                return o;
            }
        }
        // an object argument by name: a live component or a registered asset of that type
        if (typeof(Object).IsAssignableFrom(t))
            return Engine.AllComponents(t, true).FirstOrDefault(o => o.name == text) ?? Resources.Load(text, t);
        // a lookup by name through a static or collection: handled by the caller's own calls
        throw new ArgumentException("cannot read '" + text + "' as " + t.Name);
    }

    /// <summary>
    /// The target is first resolved as a path to an instance. If that fails and the target has no
    /// dot, it is taken as a type name, and its instance methods later use Live.
    /// </summary>
    public static object Call(string target, string method, string[] args)
    {
        object self;
        Type type;
        try
        {
            self = Resolve(target, out _, out _, true);
            type = self.GetType();
        }
        catch (ArgumentException) when (!target.Contains('.'))
        {
            type = FindType(target);
            self = null;
        }
        // Private methods qualify only with ContextMenu. Every parameter after the given arguments
        // must have a default or be out. The fewest parameters are tried first, so Foo(int) comes
        // before Foo(int, bool = false) for one argument.
        var candidates = type.GetMethods(All).Where(m => m.Name == method && !m.IsGenericMethodDefinition && (m.IsPublic || m.IsDefined(typeof(ContextMenu))))
            .Where(m => m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue || p.IsOptional || p.IsOut))
            .OrderBy(m => m.GetParameters().Length).ToList();
        if (candidates.Count == 0) throw new ArgumentException("no public or context-menu method " + type.Name + "." + method + " taking " + args.Length + " arguments");
        // The last conversion error is kept to report if no overload accepts the arguments.
        Exception last = null;
        foreach (var m in candidates)
        {
            object[] values;
            try
            {
                var ps = m.GetParameters();
                // Out slots stay null, given arguments are converted, and missing ones take their
                // defaults. A conversion failure moves on to the next candidate.
                values = ps.Select((p, k) => p.IsOut ? null : k < args.Length ? Convert(args[k], p.ParameterType) : p.DefaultValue).ToArray();
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException) { last = e; continue; }
            var target2 = m.IsStatic ? null : self ?? Live(type);
            if (!m.IsStatic && target2 == null) throw new ArgumentException("no live " + type.Name);
            // Invoke writes out values back into the values array. An exception from the method
            // itself ends the call without trying other overloads.
            try
            {
                var result = m.Invoke(target2, values);
                // out parameters are shown after the result
                var outs = m.GetParameters().Where(p => p.IsOut).Select(p => p.Name + " = " + Show(values[p.Position], 1)).ToList();
                // With out parameters, an already rendered string is returned instead of the raw
                // result.
                return outs.Count == 0 ? result : Show(result) + "\n" + string.Join("\n", outs);
            }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }
        throw last ?? new ArgumentException("bad arguments");
    }

    /// <summary>
    /// Set resolves with open, so only public or serialized members are reached. A property needs a
    /// public setter. A static member is written with a null owner.
    /// </summary>
    public static void Set(string path, string value)
    {
        Resolve(path, out var owner, out var member, true);
        if (member is FieldInfo f) f.SetValue(owner, Convert(value, f.FieldType));
        else if (member is PropertyInfo p && p.GetSetMethod() != null) p.SetValue(owner, Convert(value, p.PropertyType));
        else throw new ArgumentException("cannot set " + path);
    }

    /// <summary>
    /// Without open, private fields that hold buttons are reachable. If the path fails or gives
    /// null, the text after the last dot names a child Button, inactive ones included, under the
    /// component the prefix resolves to.
    /// </summary>
    public static void Click(string path)
    {
        object button;
        try { button = Resolve(path, out _, out _) ?? throw new ArgumentException(path + " is null"); }
        // a button that no field holds: the scene's child button of that name under the component
        catch (ArgumentException) when (path.LastIndexOf('.') > 0)
        {
            var owner = (Component)Resolve(path.Substring(0, path.LastIndexOf('.')), out _, out _);
            var name = path.Substring(path.LastIndexOf('.') + 1);
            button = owner.GetComponentsInChildren<UnityEngine.UI.Button>(true).FirstOrDefault(b => b.name == name) ?? throw new ArgumentException("no button " + path);
        }
        // as in Unity, a pointer reaches only an active, interactable button
        if (button is Component c && (!c.gameObject.activeInHierarchy || button.GetType().GetProperty("interactable")?.GetValue(button) is false))
            throw new ArgumentException(path + " is not clickable now");
        // onClick is read as a property, then as a field, so any type with such a member works.
        var onClick = button.GetType().GetProperty("onClick")?.GetValue(button) ?? button.GetType().GetField("onClick")?.GetValue(button);
        onClick.GetType().GetMethod("Invoke", Type.EmptyTypes).Invoke(onClick, null);
    }

    /// <summary>What the player sees of a value: a component's active state and the text of its Text children.</summary>
    public static string Show(object v, int depth = 0)
    {
        // Destroyed Unity objects test false through Unity's bool conversion and are reported
        // apart from plain null.
        if (v == null) return "null";
        if (v is Object uo && !uo) return "null (destroyed)";
        var t = v.GetType();
        if (v is string || t.IsPrimitive || t.IsEnum || v is decimal || v is DateTime || v is TimeSpan) return System.Convert.ToString(v, CultureInfo.InvariantCulture);
        // A component shows its type, name, active state and the strings of its Text-named
        // children with a string text property, inactive ones included.
        if (v is Component c)
        {
            var texts = c.gameObject.GetComponentsInChildren<Component>(true)
                .Select(x => (x, p: x.GetType().GetProperty("text", typeof(string))))
                .Where(x => x.p != null && x.x.GetType().Name.Contains("Text"))
                .Select(x => (string)x.p.GetValue(x.x)).Where(s => !string.IsNullOrEmpty(s));
            var line = c.GetType().Name + " '" + c.name + "' " + (c.gameObject.activeInHierarchy ? "active" : "inactive");
            var textLines = texts.ToList();
            if (textLines.Count > 0) line += "\n  text: " + string.Join(" | ", textLines);
            // Public fields are listed only at the top level and never for a Transform.
            if (depth == 0 && !(v is Transform)) line += "\n" + Fields(v, depth);
            return line;
        }
        // A type that overrides ToString, such as a vector, prints through it unless it is a
        // collection.
        if (t.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object) && !(v is IEnumerable)) return v.ToString();
        if (v is IDictionary d)
        {
            // Items are listed at depths 0 and 1. Deeper collections show only a count, so in a
            // list of lists of lists the innermost lists appear as "List`1[n]".
            if (depth > 1) return t.Name + "[" + d.Count + "]";
            return t.Name + "[" + d.Count + "]" + string.Concat(d.Keys.Cast<object>().Select(k => "\n" + Indent(depth + 1) + Show(k, depth + 1) + ": " + Show(d[k], depth + 1)));
        }
        if (v is IEnumerable e)
        {
            var items = e.Cast<object>().ToList();
            if (depth > 1) return t.Name + "[" + items.Count + "]";
            return t.Name + "[" + items.Count + "]" + string.Concat(items.Select(x => "\n" + Indent(depth + 1) + "- " + Show(x, depth + 1)));
        }
        // Objects below depth 1 show only their type name.
        if (depth > 1) return t.Name;
        return t.Name + "\n" + Fields(v, depth);
    }

    private static string Indent(int d) => new string(' ', d * 2);

    /// <summary>
    /// Public instance fields are listed, except those declared in UnityEngine's assembly. Fields
    /// whose read throws are skipped.
    /// </summary>
    private static string Fields(object v, int depth)
    {
        var lines = new List<string>();
        foreach (var f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.DeclaringType.Assembly == typeof(GameObject).Assembly) continue;
            object val;
            try { val = f.GetValue(v); } catch { continue; }
            // A Unity object field shows its name only, which keeps the scene graph from being
            // walked.
            if (val is Object) { lines.Add(Indent(depth + 1) + f.Name + ": " + ((Object)val ? ((Object)val).name : "null")); continue; }
            lines.Add(Indent(depth + 1) + f.Name + ": " + Show(val, depth + 1));
        }
        return string.Join("\n", lines);
    }
}
