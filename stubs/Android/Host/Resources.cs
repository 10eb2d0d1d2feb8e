// Stand-in for the Android host: the app's resources (Resource.designer.cs ids, Resources/layout/*.axml,
// Resources/drawable/*) and the layout inflater that builds views from the app's own layout files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleDropDownItem1Line = 17367050;
        }
    }
}

namespace Android.Host
{
    static class AppResources
    {
        static string dir;
        static Dictionary<int, string> layouts, drawables, idNames;
        static Dictionary<string, int> ids;

        internal static void Load(Assembly app)
        {
            // CodeBase: the assembly's own folder, also when a test runner runs a shadow copy.
            dir = Path.Combine(Path.GetDirectoryName(new Uri(app.CodeBase).LocalPath), "Resources");
            var res = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
            layouts = Consts(res, "Layout").GroupBy(f => f.Value).ToDictionary(g => g.Key, g => g.First().Key);
            drawables = Consts(res, "Drawable").GroupBy(f => f.Value).ToDictionary(g => g.Key, g => g.First().Key);
            ids = Consts(res, "Id").ToDictionary(f => f.Key, f => f.Value);
            idNames = ids.GroupBy(f => f.Value).ToDictionary(g => g.Key, g => g.First().Key);
        }

        static IEnumerable<KeyValuePair<string, int>> Consts(Type res, string nested)
        {
            var t = res.GetNestedType(nested);
            if (t == null) return new KeyValuePair<string, int>[0];
            return t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
                .Select(f => new KeyValuePair<string, int>(f.Name, (int)f.GetValue(null)));
        }

        static string File(string folder, string name, string kind)
        {
            var d = Path.Combine(dir, folder);
            var f = Directory.Exists(d) ? Directory.GetFiles(d).FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == name) : null;
            if (f == null) throw new InvalidOperationException("Resources$NotFoundException: " + kind + " " + name + " has no file in " + d);
            return f;
        }

        internal static string LayoutFile(int id)
        {
            string name;
            // A missing layout raises InvalidOperationException carrying the Java exception's
            // name, not the Resources.NotFoundException that Android throws.
            if (!layouts.TryGetValue(id, out name)) throw new InvalidOperationException("Resources$NotFoundException: layout resource ID #0x" + id.ToString("x"));
            return File("layout", name, "layout");
        }

        internal static string Drawable(int id)
        {
            string name;
            if (!drawables.TryGetValue(id, out name)) throw new InvalidOperationException("Resources$NotFoundException: drawable resource ID #0x" + id.ToString("x"));
            return DrawableNamed(name);
        }

        internal static string DrawableNamed(string name) { File("drawable", name, "drawable"); return name; }

        internal static int Id(string name)
        {
            int v;
            if (!ids.TryGetValue(name, out v)) throw new InvalidOperationException("no id named " + name + " in Resource.Id");
            return v;
        }

        internal static string IdName(int id) { string n; return idNames != null && idNames.TryGetValue(id, out n) ? n : null; }
    }

    static class Layouts
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        internal static View Inflate(Context context, int layout, ViewGroup root, bool attachToRoot)
        {
            View v;
            if (layout == Android.Resource.Layout.SimpleSpinnerItem || layout == Android.Resource.Layout.SimpleDropDownItem1Line) v = new TextView(context);
            else v = Build(context, XDocument.Load(AppResources.LayoutFile(layout)).Root);
            // When a root is given but attachToRoot is false, the root is ignored here, whereas
            // Android uses it to give the inflated view its layout parameters.
            if (root != null && attachToRoot) { root.AddView(v); return root; }
            return v;
        }

        static Type TypeOf(string tag, bool hasChildren)
        {
            var asm = typeof(View).Assembly;
            var t = tag.Contains(".") ? asm.GetType(tag) : asm.GetType("Android.Widget." + tag) ?? asm.GetType("Android.Views." + tag);
            if (t != null && !t.IsAbstract) return t;
            // Plain containers the app never names (FrameLayout, ScrollView, ...) lay out like a LinearLayout.
            return hasChildren ? typeof(LinearLayout) : typeof(View);
        }

        static View Build(Context context, XElement e)
        {
            var v = (View)Activator.CreateInstance(TypeOf(e.Name.LocalName, e.HasElements), context);
            // Only the attributes in the switch below are applied and any other android: attribute
            // is dropped, unlike Android, which applies every attribute the view supports.
            foreach (var a in e.Attributes().Where(x => x.Name.Namespace == A))
            {
                string val = a.Value;
                switch (a.Name.LocalName)
                {
                    case "id": v.Id = IdOf(val); break;
                    case "text": if (v is TextView) ((TextView)v).Text = val; break;
                    case "visibility": v.Visibility = val == "gone" ? ViewStates.Gone : val == "invisible" ? ViewStates.Invisible : ViewStates.Visible; break;
                    case "enabled": v.Enabled = val != "false"; break;
                    case "focusable": v.Focusable = val == "true"; break;
                    case "clickable": v.Clickable = val == "true"; break;
                    case "checked": if (v is CompoundButton) ((CompoundButton)v).Checked = val == "true"; break;
                    case "orientation": if (v is LinearLayout) ((LinearLayout)v).Orientation = val == "vertical" ? Orientation.Vertical : Orientation.Horizontal; break;
                    case "background":
                    // A background or src that is not a @drawable/ reference, such as a colour
                    // value, leaves the background unchanged here.
                    case "src": if (val.StartsWith("@drawable/")) v.background = AppResources.DrawableNamed(val.Substring(10)); break;
                }
            }
            var g = v as ViewGroup;
            if (g != null) foreach (var c in e.Elements()) g.AddView(Build(context, c));
            return v;
        }

        static int IdOf(string val)
        {
            if (val == "@android:id/tabs") return TabHost.TabsId;
            if (val == "@android:id/tabcontent") return TabHost.TabContentId;
            if (val.StartsWith("@+id/")) return AppResources.Id(val.Substring(5));
            if (val.StartsWith("@id/")) return AppResources.Id(val.Substring(4));
            throw new InvalidOperationException("unknown id " + val);
        }
    }
}
