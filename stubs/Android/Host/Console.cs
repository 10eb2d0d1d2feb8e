// Stand-in for the Android host: the person's console. Commands act on the screen as a finger would; after each
// one the screen is printed (views with their id names or #handles and texts, the open dialogs, new toasts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using SignatureCapture.Library;

namespace Android.Host
{
    public static partial class AndroidHost
    {
        static int shownToasts, shownEvents, shownCrashes;

        class HostError : Exception { public HostError(string m) : base(m) { } }

        public static void RunConsole(TextReader input, TextWriter output)
        {
            Settle();
            output.WriteLine(Screen());
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit") break;
                if (line.Length == 0) continue;
                output.WriteLine(Command(line));
                output.Flush();
            }
        }

        public static string Command(string line)
        {
            string err = null;
            try { Run(() => Do(line.Trim())); }
            catch (HostError e) { err = e.Message; }
            catch (Exception e) { Crash(e); }
            Settle();
            return (err != null ? "error: " + err + "\n" : "") + Screen();
        }

        static void Do(string line)
        {
            var p = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string cmd = p[0], arg = p.Length > 1 ? p[1] : null, rest = p.Length > 2 ? p[2] : null;
            switch (cmd)
            {
                case "screen": return;
                case "back": Back(); return;
                case "tap": Tap(Find(arg)); return;
                case "type":
                    var et = Find(arg) as EditText;
                    if (et == null) throw new HostError(arg + " is no text field");
                    if (!et.Enabled || !et.Focusable) throw new HostError(arg + " takes no typing (tap it)");
                    // The whole text is set in one assignment, not key by key as a keyboard types
                    // it.
                    et.Text = rest ?? "";
                    return;
                case "check":
                    var cb = Find(arg) as CompoundButton;
                    if (cb == null) throw new HostError(arg + " is no check box");
                    Enabled(cb, arg).PerformClick();
                    return;
                case "select":
                    var sp = Find(arg) as AbsSpinner;
                    if (sp == null) throw new HostError(arg + " is no spinner");
                    // The selection is set directly, with no drop-down shown, where a finger on a
                    // real spinner would open one.
                    Enabled(sp, arg).SetSelection(Index(rest, sp.adapter == null ? 0 : sp.adapter.Count), false);
                    return;
                case "item":
                    var ac = Find(arg) as AutoCompleteTextView;
                    if (ac != null)
                    {
                        var sugg = ac.Suggestions();
                        // Only the text is set; this command raises no ItemClick on the view,
                        // while picking a suggestion on Android also raises it.
                        ac.Text = sugg[Index(rest, sugg.Count)];
                        return;
                    }
                    var lv = Find(arg) as ListView;
                    if (lv == null) throw new HostError(arg + " is no list");
                    var rows = lv.Children.ToList();
                    int n = Index(rest, rows.Count);
                    lv.RaiseItemClick(n, rows[n]);
                    return;
                case "dialog":
                    var ad = Dialog as AlertDialog;
                    if (ad == null || ad.items == null) throw new HostError("no dialog with items is open");
                    ad.Click(Index(arg, ad.items.Length));
                    return;
                case "button":
                    int which = arg == "yes" ? -1 : arg == "no" ? -2 : arg == "neutral" ? -3 : 0;
                    var bd = Dialog as AlertDialog;
                    if (which == 0) throw new HostError("button yes|no|neutral");
                    if (bd is DatePickerDialog) { if (which == -1) ((DatePickerDialog)bd).Pick(((DatePickerDialog)bd).date); else bd.Cancel(); return; }
                    if (bd == null || !bd.buttons.ContainsKey(which)) throw new HostError("the open dialog has no " + arg + " button");
                    bd.Click(which);
                    return;
                case "date":
                    DateTime day;
                    if (!DateTime.TryParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day)) throw new HostError("date ID YYYY-MM-DD");
                    if (!(Dialog is DatePickerDialog)) Tap(Find(arg));
                    var dp = Dialog as DatePickerDialog;
                    if (dp == null) throw new HostError("no date picker opened");
                    dp.Pick(day);
                    return;
                case "gps":
                    if (arg == "off") { Location.Set(false, null); return; }
                    double lat, lng;
                    if (!double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out lat) || !double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out lng))
                        throw new HostError("gps LAT LNG | gps off");
                    Location.Set(true, new Android.Locations.Location(lat, lng));
                    return;
                case "scan":
                    if (scan == null) throw new HostError("no scanner is open");
                    EndScan(line.Substring(4).Trim());
                    return;
                default: throw new HostError("unknown command " + cmd + " (screen, tap, type, check, select, item, dialog, button, date, gps, scan, back, quit)");
            }
        }

        static int Index(string s, int count)
        {
            int n;
            if (!int.TryParse(s, out n) || n < 0 || n >= count) throw new HostError("no entry " + s + " (0.." + (count - 1) + ")");
            return n;
        }

        static T Enabled<T>(T v, string name) where T : View
        {
            if (!v.Enabled) throw new HostError(name + " is disabled");
            return v;
        }

        static void Back()
        {
            if (scan != null) { EndScan(null); return; }
            var d = Dialog;
            if (d != null) { if (d.cancelable) d.Cancel(); return; }
            var top = Top;
            if (top == null) throw new HostError("the app is closed");
            top.OnBackPressed();
        }

        // A finger on the view: the nearest clickable view under it takes the click; a list row gives ItemClick.
        static void Tap(View v)
        {
            // A disabled view gives an error here; on Android it takes the touch and nothing
            // happens.
            Enabled(v, Name(v));
            var sig = v as SignatureCaptureView;
            if (sig != null)
            {
                // Instead of a drawn path, a tap adds one fixed three-point stroke, moved down 15
                // pixels per earlier stroke and back to the top after five: with 7 strokes, k is 2
                // and y is 50, giving (20,50), (100,80), (180,50).
                int k = sig.AllPaths.Count % 5, y = 20 + 15 * k;
                sig.Draw(new List<int[]> { new[] { 20, y }, new[] { 100, y + 30 }, new[] { 180, y } });
                return;
            }
            if (v is AbsSpinner) throw new HostError("pick from " + Name(v) + " with select ID N");
            for (var c = v; c != null; c = c.parent)
            {
                if (c.Clickable) { c.PerformClick(); return; }
                var lv = c.parent as ListView;
                if (lv != null) { lv.RaiseItemClick(lv.children.IndexOf(c), c); return; }
            }
            throw new HostError(Name(v) + " does nothing when tapped");
        }

        // The views a finger can reach: those of the top dialog when one is open, else those of the top activity.
        static IEnumerable<View> Reachable()
        {
            var d = Dialog;
            var root = d != null ? d.content : Top?.content;
            return root == null ? Enumerable.Empty<View>() : Visible(root);
        }

        static IEnumerable<View> Visible(View v)
        {
            if (v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            foreach (var c in v.Children) foreach (var x in Visible(c)) yield return x;
        }

        static View Find(string token)
        {
            if (token == null) throw new HostError("which view?");
            View v;
            if (token.StartsWith("#")) v = Reachable().FirstOrDefault(x => "#" + x.handle == token);
            else
            {
                int id;
                try { id = AppResources.Id(token); } catch (InvalidOperationException e) { throw new HostError(e.Message); }
                v = Reachable().FirstOrDefault(x => x.Id == id);
            }
            if (v == null) throw new HostError(token + " is not on the screen" + (Dialog != null ? " (a dialog is open)" : ""));
            return v;
        }

        static string Name(View v) { return (v.Id != -1 ? AppResources.IdName(v.Id) : null) ?? "#" + v.handle; }

        // Laying out the screen runs the app's GetView: what it throws is a crash too.
        public static string Screen()
        {
            try { return Run(() => Render()); }
            catch (Exception e) { Crash(e); return Run(() => Render()); }
        }

        static string Render()
        {
            var sb = new StringBuilder();
            var top = Top;
            if (top == null) sb.AppendLine("(the app is closed)");
            else
            {
                sb.AppendLine("[" + top.GetType().Name + "]");
                if (top.content != null) Print(sb, top.content, 1, "");
            }
            List<Dialog> ds;
            lock (gate) ds = dialogs.Where(d => !d.hidden).ToList();
            foreach (var d in ds)
            {
                var pd = d as ProgressDialog;
                var dp = d as DatePickerDialog;
                var ad = d as AlertDialog;
                sb.Append(pd != null ? "-- progress" : dp != null ? "-- date picker " + dp.date.ToString("yyyy-MM-dd") : "-- dialog");
                if (d.title != null) sb.Append(" \"" + d.title + "\"");
                sb.AppendLine();
                if (ad != null && ad.message != null) sb.AppendLine("   " + ad.message + (pd != null && !pd.Indeterminate && pd.style == ProgressDialogStyle.Horizontal ? " [" + pd.Progress + "/" + pd.Max + "]" : ""));
                if (ad != null && ad.items != null) for (int i = 0; i < ad.items.Length; i++) sb.AppendLine("   " + i + ") " + ad.items[i]);
                if (ad != null && ad.buttons.Count > 0)
                    sb.AppendLine("   buttons: " + string.Join(", ", ad.buttons.Reverse().Select(b => (b.Key == -1 ? "yes" : b.Key == -2 ? "no" : "neutral") + " \"" + b.Value.Key + "\"")));
                if (d.content != null) Print(sb, d.content, 2, "");
            }
            if (scan != null) sb.AppendLine("-- scanner: " + scanner.TopText + " / " + scanner.BottomText + " (scan TEXT, or back)");
            lock (gate)
            {
                foreach (var t in toasts.Skip(shownToasts)) sb.AppendLine("toast: " + t);
                foreach (var t in events.Skip(shownEvents)) sb.AppendLine(t);
                foreach (var c in crashes.Skip(shownCrashes)) sb.AppendLine("crash: " + c);
                shownToasts = toasts.Count; shownEvents = events.Count; shownCrashes = crashes.Count;
            }
            return sb.ToString();
        }

        static void Print(StringBuilder sb, View v, int depth, string prefix)
        {
            if (v.Visibility != ViewStates.Visible) return;
            string name = Name(v), line = null;
            var tv = v as TextView;
            if (v is TabIndicator) line = "tab " + name + " \"" + tv.Text + "\"" + (((TabIndicator)v).host.current == ((TabIndicator)v).index ? " (shown)" : "");
            else if (v is CompoundButton) line = v.GetType().Name + " " + name + (((CompoundButton)v).Checked ? " [x] " : " [ ] ") + Quote(tv.Text);
            else if (v is EditText) line = v.GetType().Name + " " + name + " = " + Quote(tv.Text) + (v.Focusable ? "" : " (tap)");
            else if (tv != null) line = v.GetType().Name + " " + name + " " + Quote(tv.Text);
            else if (v is AbsSpinner)
            {
                var s = (AbsSpinner)v;
                int n = s.adapter == null ? 0 : s.adapter.Count;
                var opts = Enumerable.Range(0, n).Select(i => i + ") " + ItemText(s, i)).ToList();
                line = "Spinner " + name + " = " + (s.selected >= 0 && s.selected < n ? opts[s.selected] : "(none)") + "  [" + string.Join(" | ", opts) + "]";
            }
            else if (v is ListView) line = "ListView " + name + " (" + v.Children.Count() + " rows)";
            else if (v is ImageView) line = "ImageView " + name + (((ImageView)v).bitmap != null ? " (image)" : "");
            else if (v is SignatureCaptureView) line = "SignatureCaptureView " + name + " (" + ((SignatureCaptureView)v).AllPaths.Count + " strokes)";
            else if (!(v is ViewGroup) || AppResources.IdName(v.Id) != null || v.HasClick || prefix != "") line = v.GetType().Name + " " + name;
            if (v is AutoCompleteTextView && ((AutoCompleteTextView)v).Suggestions().Count > 0)
                line += "  suggestions [" + string.Join(" | ", ((AutoCompleteTextView)v).Suggestions().Select((t, i) => i + ") " + t)) + "]";
            if (line != null)
            {
                sb.Append(' ', depth * 2).Append(prefix).Append(line).Append(v.Enabled ? "" : " (disabled)").AppendLine();
                depth++;
            }
            var lv = v as ListView;
            int row = 0;
            foreach (var c in v.Children) Print(sb, c, depth, lv != null ? "[" + row++ + "] " : "");
        }

        static string ItemText(AbsSpinner s, int i)
        {
            var aa = s.adapter as ArrayAdapter;
            if (aa != null) return Convert.ToString(aa.items[i]);
            var view = s.adapter.GetView(i, null, s);
            return string.Join(" ", Visible(view).OfType<TextView>().Select(t => t.Text));
        }

        static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }
    }
}
