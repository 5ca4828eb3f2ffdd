// Stand-in for Android's resource system and layout inflater, so that the app runs on this machine without Android: the
// app's Resource class maps ids to names, Resources/values gives strings, colours and arrays, and Resources/layout and
// Resources/menu are inflated into the stand-in's views and menus.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace StandIn;

internal static class Res
{
    static readonly Dictionary<string, Dictionary<int, string>> _names = new();
    static readonly Dictionary<string, Dictionary<string, int>> _ids = new();
    static readonly Dictionary<string, string> _strings = new(), _colors = new();
    static readonly Dictionary<string, string[]> _arrays = new();
    static readonly Dictionary<string, Type> _types = new();
    static string _root;

    /// <summary>Reads the Resource class of the app (nested classes of it and its base classes) and Resources/values.</summary>
    public static void Load(Assembly app, string baseDir)
    {
        _root = Path.Combine(baseDir, "Resources");
        var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Any(n => n.Name == "Layout"));
        for (var t = resource; t != null && t != typeof(object); t = t.BaseType)
        {
            foreach (var kind in t.GetNestedTypes())
            {
                if (!_names.ContainsKey(kind.Name))
                {
                    _names[kind.Name] = new Dictionary<int, string>();
                    _ids[kind.Name] = new Dictionary<string, int>();
                }
                foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    var id = (int)f.GetRawConstantValue();
                    _names[kind.Name][id] = f.Name;
                    _ids[kind.Name][f.Name] = id;
                }
            }
        }
        foreach (var type in typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t) || typeof(Android.App.Fragment).IsAssignableFrom(t)))
        {
            _types[type.FullName.ToLowerInvariant()] = type;
        }

        var values = Path.Combine(_root, "values");
        if (!Directory.Exists(values)) return;
        foreach (var file in Directory.GetFiles(values, "*.xml"))
        {
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                var name = (string)e.Attribute("name");
                if (name == null) continue;
                switch (e.Name.LocalName)
                {
                    case "string": _strings[name] = Unescape(e.Value); break;
                    case "color": _colors[name] = e.Value.Trim(); break;
                    case "string-array": _arrays[name] = e.Elements("item").Select(i => Text(i.Value)).ToArray(); break;
                }
            }
        }
    }

    /// <summary>The name of a resource id of one kind (Id, Layout, String, Drawable, ...), or null.</summary>
    public static string Name(string kind, int id) =>
        _names.TryGetValue(kind, out var m) && m.TryGetValue(id, out var n) ? n : null;

    public static int? Id(string kind, string name) =>
        _ids.TryGetValue(kind, out var m) && m.TryGetValue(name, out var id) ? id : (int?)null;

    /// <summary>
    /// A missing string throws a plain Exception whose message names Resources$NotFoundException,
    /// whereas Android throws Resources.NotFoundException, so a catch of that type does not see it
    /// here.
    /// </summary>
    public static string String(int id) => String(Name("String", id) ?? throw new Exception($"Resources$NotFoundException: String resource ID #0x{id:x}"));

    static string String(string name) => _strings.TryGetValue(name, out var s) ? s : throw new Exception($"Resources$NotFoundException: no string {name} in Resources/values");

    public static string[] Array(int id)
    {
        var name = Name("Array", id);
        return name != null && _arrays.TryGetValue(name, out var a) ? a.ToArray() : throw new Exception($"Resources$NotFoundException: Array resource ID #0x{id:x}");
    }

    /// <summary>A colour resource as ARGB.</summary>
    public static int Color(int id)
    {
        var name = Name("Color", id);
        if (name == null || !_colors.TryGetValue(name, out var value)) throw new Exception($"Resources$NotFoundException: Color resource ID #0x{id:x}");
        while (value.StartsWith("@color/")) value = _colors[value.Substring(7)];
        var hex = value.TrimStart('#');
        // Only #RRGGBB and #AARRGGBB are read here, while Android also reads #RGB and #ARGB
        // colours.
        var argb = uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber);
        return unchecked((int)argb);
    }

    /// <summary>The file of a resource by folder and name (any extension, any case), or null.</summary>
    public static string File(string folder, string name)
    {
        var dir = Path.Combine(_root, folder);
        if (!Directory.Exists(dir)) return null;
        return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
    }

    public static Stream Raw(int id)
    {
        var name = Name("Drawable", id) ?? Name("Raw", id) ?? throw new Exception($"Resources$NotFoundException: Resource ID #0x{id:x}");
        var file = File("drawable", name) ?? File("raw", name) ?? throw new Exception($"Resources$NotFoundException: no file for {name} in Resources/drawable or raw");
        return System.IO.File.OpenRead(file);
    }

    #region Inflation

    public static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
    {
        var name = Name("Layout", layoutId) ?? throw new Exception($"Resources$NotFoundException: Resource ID #0x{layoutId:x}");
        return Inflate(context, name, root, attachToRoot);
    }

    public static View Inflate(Context context, string name, ViewGroup root, bool attachToRoot)
    {
        var file = File("layout", name) ?? throw new Exception($"Resources$NotFoundException: no layout {name} in Resources/layout");
        var view = Build(XDocument.Load(file).Root, context, root, name);
        if (root != null && attachToRoot)
        {
            root.AddView(view);
            return root;
        }
        return view;
    }

    static View Build(XElement e, Context context, ViewGroup parent, string layout)
    {
        View view;
        if (e.Name.LocalName == "fragment")
        {
            view = BuildFragment(e, context, layout);
        }
        else
        {
            var type = ViewType(e.Name.LocalName) ?? throw new Exception($"layout {layout}: no stand-in view class for <{e.Name.LocalName}>");
            // Views are built with the Context-only constructor and get only the attributes Apply
            // reads, whereas Android hands every attribute to the view, so styles, padding,
            // gravity and the like are not applied here.
            view = (View)Activator.CreateInstance(type, context);
            Apply(view, e, layout);
        }
        view.LayoutParameters = LayoutParams(e, parent);
        if (view is ViewGroup group)
        {
            foreach (var child in e.Elements()) group.AddView(Build(child, context, group, layout));
        }
        if (view is Google.Android.Material.Navigation.NavigationView nav)
        {
            var menu = Attr(e, "menu");
            if (menu != null) nav.Menu = InflateMenu(context, Ref(menu, "menu", layout), layout);
            var header = Attr(e, "headerLayout");
            if (header != null)
            {
                var h = Inflate(context, Ref(header, "layout", layout), nav, false);
                nav.Headers.Add(h);
                nav.InsertView(h, 0);
            }
        }
        return view;
    }

    static View BuildFragment(XElement e, Context context, string layout)
    {
        var name = Attr(e, "name") ?? Attr(e, "class");
        var type = ViewType(name) ?? throw new Exception($"layout {layout}: no stand-in fragment class {name}");
        var fragment = (Android.App.Fragment)Activator.CreateInstance(type);
        var activity = Host.ActivityOf(context);
        var container = new FrameLayout(context) { Id = ViewId(Attr(e, "id"), layout) };
        activity.FragmentManager.Attach(fragment, container, Attr(e, "tag"));
        return container;
    }

    static Type ViewType(string javaName)
    {
        var n = javaName.ToLowerInvariant();
        string[] candidates;
        if (!n.Contains('.')) candidates = new[] { "android.widget." + n, "android.views." + n, "android.webkit." + n };
        else if (n.StartsWith("com.google.android.material.")) candidates = new[] { "google.android.material." + n.Substring(28) };
        else if (n.StartsWith("com.google.android.gms.")) candidates = new[] { "android.gms." + n.Substring(23) };
        else if (n.StartsWith("android.view.")) candidates = new[] { "android.views." + n.Substring(13) };
        else candidates = new[] { n };
        foreach (var c in candidates)
        {
            if (_types.TryGetValue(c, out var t)) return t;
        }
        return null;
    }

    static void Apply(View view, XElement e, string layout)
    {
        var id = Attr(e, "id");
        if (id != null) view.Id = ViewId(id, layout);
        var visibility = Attr(e, "visibility");
        if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        var enabled = Attr(e, "enabled");
        if (enabled != null) view.Enabled = enabled == "true";
        if (view is TextView tv)
        {
            var text = Attr(e, "text");
            if (text != null) tv.Text = Value(text, layout);
            var hint = Attr(e, "hint");
            if (hint != null) tv.Hint = Value(hint, layout);
            var input = Attr(e, "inputType");
            // Every inputType beginning with number gives ClassNumber and all others ClassText,
            // without the variation and flag bits Android sets for values such as numberDecimal or
            // textPassword.
            if (input != null) tv.InputType = input.StartsWith("number") ? Android.Text.InputTypes.ClassNumber : Android.Text.InputTypes.ClassText;
        }
        if (view is CompoundButton cb && Attr(e, "checked") == "true") cb.Checked = true;
        if (view is LinearLayout ll) ll.Orientation = Attr(e, "orientation") == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal;
        if (view is ProgressBar pb && Attr(e, "max") != null) pb.Max = int.Parse(Attr(e, "max"));
        if (view is ImageView iv && Attr(e, "src") != null)
        {
            var src = Ref(Attr(e, "src"), "drawable", layout);
            if (File("drawable", src) == null) throw new Exception($"layout {layout}: no drawable {src} in Resources/drawable");
            // The drawable file is only checked to exist; the view gets an empty ImageDrawable
            // rather than the image Android would load.
            iv.Drawable = new ImageDrawable();
        }
    }

    static ViewGroup.LayoutParams LayoutParams(XElement e, ViewGroup parent)
    {
        int w = Size(Attr(e, "layout_width")), h = Size(Attr(e, "layout_height"));
        return parent != null ? parent.GenerateLayoutParams(w, h) : new ViewGroup.MarginLayoutParams(w, h);
    }

    static int Size(string value)
    {
        if (value == null || value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
        if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
        var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
        // Every unit but px is multiplied by Density here, whereas Android scales sp by the font
        // scale and pt, in and mm by their physical size.
        var density = value.EndsWith("px") ? 1 : Host.AppObject.Resources.DisplayMetrics.Density;
        return (int)(float.Parse(number, CultureInfo.InvariantCulture) * density);
    }

    public static int ViewId(string value, string layout)
    {
        // Framework ids such as @android:id/... become 0 here, whereas Android gives them the
        // framework's own id.
        if (value == null || value.StartsWith("@android:")) return 0;
        var name = value.Substring(value.IndexOf('/') + 1);
        return Id("Id", name) ?? throw new Exception($"layout {layout}: {value} is not in Resource.Id");
    }

    static string Ref(string value, string kind, string layout)
    {
        var prefix = "@" + kind + "/";
        if (!value.StartsWith(prefix)) throw new Exception($"layout {layout}: expected {prefix}..., found {value}");
        return value.Substring(prefix.Length);
    }

    static string Value(string value, string layout) =>
        value.StartsWith("@string/") ? String(value.Substring(8)) : Text(value);

    static string Attr(XElement e, string name) =>
        (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name && !a.Name.NamespaceName.EndsWith("/tools"));

    static string Text(string value) => value.StartsWith("@string/") ? String(value.Substring(8)) : Unescape(value);

    static string Unescape(string s) => s.Trim().Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\\\", "\\");

    public static Menu InflateMenu(Context context, string name, string layout)
    {
        var file = File("menu", name) ?? throw new Exception($"layout {layout}: no menu {name} in Resources/menu");
        var menu = new Menu();
        AddItems(menu, XDocument.Load(file).Root, 0, context, name);
        return menu;
    }

    static void AddItems(Menu menu, XElement parent, int group, Context context, string name)
    {
        foreach (var e in parent.Elements())
        {
            if (e.Name.LocalName == "group")
            {
                AddItems(menu, e, ViewId(Attr(e, "id"), name), context, name);
            }
            else if (e.Name.LocalName == "item")
            {
                var item = new MenuItem { ItemId = ViewId(Attr(e, "id"), name), GroupId = group, Title = Attr(e, "title") is string t ? Value(t, name) : "" };
                var action = Attr(e, "actionLayout");
                if (action != null) item.ActionView = Inflate(context, Ref(action, "layout", name), null, false);
                if (Attr(e, "visible") == "false") item.Visible = false;
                menu.Items.Add(item);
            }
        }
    }

    #endregion
}

/// <summary>A menu inflated from Resources/menu.</summary>
internal sealed class Menu : Java.Lang.Object, IMenu
{
    public readonly List<MenuItem> Items = new List<MenuItem>();
    readonly HashSet<int> _hiddenGroups = new HashSet<int>();

    public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);

    public void SetGroupVisible(int group, bool visible)
    {
        if (visible) _hiddenGroups.Remove(group);
        else _hiddenGroups.Add(group);
    }

    public bool Shows(MenuItem item) => item.Visible && !_hiddenGroups.Contains(item.GroupId);
}

internal sealed class MenuItem : Java.Lang.Object, IMenuItem
{
    public int ItemId { get; set; }
    public int GroupId;
    public string Title;
    public bool Visible = true;
    public View ActionView { get; set; }

    public IMenuItem SetVisible(bool visible)
    {
        Visible = visible;
        return this;
    }
}

/// <summary>A drawable from the app's resources or a picture; animatable, as the app's animated drawables are.</summary>
internal sealed class ImageDrawable : Android.Graphics.Drawables.Drawable, Android.Graphics.Drawables.IAnimatable
{
    /// <summary>
    /// Start does nothing here, whereas an Android animated drawable begins its animation.
    /// </summary>
    public void Start() { }
}
