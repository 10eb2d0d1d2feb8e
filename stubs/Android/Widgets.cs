// Stand-in for the Android host: Android.Widget as the app calls it. Widgets keep their state and raise their
// events; lists and spinners build their rows through the adapter's GetView.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        readonly Context context;
        Toast(Context context, string text) { this.context = context; this.text = text; }
        /// <summary>
        /// MakeText ignores the duration in this stub, unlike Android, where it sets how long the
        /// toast stays up; Show only adds the text to the host's toast list, and does nothing if
        /// AndroidHost.Stale reports the context.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(context, text); }
        public void Show() { if (!AndroidHost.Stale(context)) AndroidHost.AddToast(text); }
    }

    public class TextView : View
    {
        string text = "";
        internal Android.Graphics.Color? textColor;
        public TextView(Context context) : base(context) { }
        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
        public string Text
        {
            get { return text; }
            set { text = value ?? ""; AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs()); }
        }
        public void SetText(string text, BufferType type) { Text = text; }
        public Android.Text.InputTypes InputType { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public void SetTextColor(Android.Graphics.Color color) { textColor = color; }
        /// <summary>
        /// SetTextSize, SetTypeface, SetWidth and SetHeight do nothing in this stub, whereas
        /// Android's TextView changes its text size, typeface, width or height.
        /// </summary>
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) { }
        public void SetTypeface(Android.Graphics.Typeface tf, Android.Graphics.TypefaceStyle style) { }
        public void SetWidth(int pixels) { }
        public void SetHeight(int pixels) { }
        public enum BufferType { Normal = 0 }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public IListAdapter Adapter { get; set; }

        // The drop-down: from two typed characters on, the entries of which a word starts with the text.
        internal List<string> Suggestions()
        {
            var found = new List<string>();
            var aa = Adapter as ArrayAdapter;
            if (aa == null || Text.Length < 2) return found;
            foreach (object o in aa.items)
            {
                string s = Convert.ToString(o);
                foreach (string w in s.Split(' '))
                    if (s != Text && w.StartsWith(Text, StringComparison.CurrentCultureIgnoreCase)) { found.Add(s); break; }
            }
            return found;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }
        internal override void PerformClick() { Checked = !Checked; base.PerformClick(); }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        internal Android.Graphics.Bitmap bitmap;
        public ImageView(Context context) : base(context) { }
        public void SetImageBitmap(Android.Graphics.Bitmap bm) { bitmap = bm; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public Orientation Orientation { get; set; }
        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class HorizontalScrollView : ViewGroup
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public bool FillViewport { get; set; }
        /// <summary>
        /// Returns true without scrolling in this stub, unlike Android, which scrolls the view to
        /// its start or end.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) { return true; }
    }

    public class TabWidget : LinearLayout
    {
        public TabWidget(Context context) : base(context) { }
    }

    public class TabHost : ViewGroup
    {
        internal const int TabsId = 16908307, TabContentId = 16908305;
        readonly List<TabSpec> specs = new List<TabSpec>();
        internal int current;
        public TabHost(Context context) : base(context) { }

        public TabWidget TabWidget { get { return (TabWidget)Find(TabsId); } }
        public void Setup() { if (TabWidget == null || Find(TabContentId) == null) throw new InvalidOperationException("Your TabHost must have a TabWidget whose id attribute is 'android.R.id.tabs'"); }
        public TabSpec NewTabSpec(string tag) { return new TabSpec(tag); }
        public void AddTab(TabSpec tabSpec)
        {
            var indicator = new TabIndicator(context, this, specs.Count) { Text = tabSpec.label ?? tabSpec.Tag };
            TabWidget.AddView(indicator);
            specs.Add(tabSpec);
            ShowTab(specs.Count == 1 ? 0 : current);
        }
        internal void ShowTab(int index)
        {
            current = index;
            for (int i = 0; i < specs.Count; i++)
            {
                var v = Find(specs[i].contentId);
                if (v == null) throw new InvalidOperationException("Could not create tab content because could not find view with id " + specs[i].contentId);
                v.Visibility = i == index ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public class TabSpec : Java.Lang.Object
        {
            internal string label;
            internal int contentId;
            internal TabSpec(string tag) { Tag = tag; }
            public string Tag { get; }
            public TabSpec SetIndicator(string label) { this.label = label; return this; }
            public TabSpec SetContent(int viewId) { contentId = viewId; return this; }
        }
    }

    // The tab's title in the TabWidget: tapping it shows the tab.
    class TabIndicator : TextView
    {
        internal readonly TabHost host;
        internal readonly int index;
        internal TabIndicator(Context context, TabHost host, int index) : base(context) { this.host = host; this.index = index; Clickable = true; }
        internal override void PerformClick() { host.ShowTab(index); }
    }

    public interface IListAdapter { }
    public interface ISpinnerAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() { Changed?.Invoke(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) { return this[position] as Java.Lang.Object; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        internal readonly IList items;
        public ArrayAdapter(Context context, int textViewResourceId, IList objects) { this.context = context; resource = textViewResourceId; items = objects; }
        public override int Count { get { return items.Count; } }
        public override Java.Lang.Object GetItem(int position) { return items[position] as Java.Lang.Object; }
        public override long GetItemId(int position) { return position; }
        // Each row is the item layout's TextView showing the item's ToString().
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var v = convertView ?? Layouts.Inflate(context, resource, parent, false);
            var tv = v as TextView;
            if (tv == null) throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
            tv.Text = Convert.ToString(items[position]);
            return v;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects) { }
        public new T GetItem(int position) { return (T)items[position]; }
    }

    public abstract class AdapterView : ViewGroup
    {
        internal const long InvalidRowId = long.MinValue;
        protected AdapterView(Context context) : base(context) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        internal BaseAdapter adapter;
        internal int selected = -1, notified = -1;
        public long SelectedItemId { get { var a = adapter; int s = selected; return a != null && s >= 0 && s < a.Count ? a.GetItemId(s) : InvalidRowId; } }

        internal void RaiseItemClick(int position, View row) { ItemClick?.Invoke(this, new ItemClickEventArgs(position)); }
        internal void RaiseItemSelected() { ItemSelected?.Invoke(this, new ItemSelectedEventArgs()); }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
        public class ItemSelectedEventArgs : EventArgs { internal ItemSelectedEventArgs() { } }
    }

    public abstract class AdapterView<T> : AdapterView where T : class
    {
        protected AdapterView(Context context) : base(context) { }
        internal virtual void AdapterSet() { }
        internal virtual void DataChanged() { }
        public T Adapter
        {
            get { return adapter as T; }
            set
            {
                if (adapter != null) adapter.Changed -= DataChanged;
                adapter = (BaseAdapter)(object)value;
                if (adapter != null) adapter.Changed += DataChanged;
                AdapterSet();
            }
        }
    }

    public class ListView : AdapterView<IListAdapter>
    {
        internal bool dirty;
        public ListView(Context context) : base(context) { }
        internal override void AdapterSet() { children.ForEach(c => c.parent = null); children.Clear(); dirty = true; }
        internal override void DataChanged() { dirty = true; }
        // Lays the rows out as Android does after a change: GetView for each position, handing back the old row.
        internal override IEnumerable<View> Children
        {
            get
            {
                if (dirty)
                {
                    dirty = false;
                    var old = children.ToArray();
                    children.Clear();
                    // This stub builds a row for every position of the adapter, unlike Android's
                    // ListView, which asks GetView only for the rows that fit on screen.
                    int n = adapter == null ? 0 : adapter.Count;
                    for (int i = 0; i < n; i++)
                    {
                        var row = adapter.GetView(i, i < old.Length ? old[i] : null, this);
                        row.parent = this;
                        children.Add(row);
                    }
                }
                return children.ToArray();
            }
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        internal override void AdapterSet() { selected = adapter != null && adapter.Count > 0 ? 0 : -1; notified = -1; Changed(); }
        internal override void DataChanged() { int n = adapter.Count; if (selected >= n || (selected < 0 && n > 0)) selected = n > 0 ? 0 : -1; Changed(); }
        /// <summary>
        /// The animate argument is ignored in this stub.
        /// </summary>
        public void SetSelection(int position, bool animate) { selected = position; Changed(); }
        // As on Android, ItemSelected comes at the next layout, once per change of the selected position.
        void Changed()
        {
            AndroidHost.Post(() => { if (selected != notified) { notified = selected; if (selected >= 0) RaiseItemSelected(); } });
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
    }
}
