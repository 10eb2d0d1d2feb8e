// Stand-in for the Android host: Android.Views as the app calls it. Views keep their state; the host reads it.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Host;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum ScrollbarStyles { OutsideOverlay = 0x2000000 }
    [Flags] public enum SoftInput { AdjustPan = 0x20 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 0x80 }
    public enum FocusSearchDirection { Down = 130 }

    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        static int counter;
        internal readonly int handle = Interlocked.Increment(ref counter);
        internal readonly Context context;
        internal ViewGroup parent;
        internal object background;
        Dictionary<int, Java.Lang.Object> tags;

        public View(Context context) { this.context = context; }

        EventHandler click;
        public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }
        internal virtual void PerformClick() { click?.Invoke(this, EventArgs.Empty); }
        internal bool HasClick { get { return click != null; } }

        public int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }
        public Java.Lang.Object GetTag(int key) { Java.Lang.Object t = null; tags?.TryGetValue(key, out t); return t; }
        public void SetTag(int key, Java.Lang.Object tag) { (tags = tags ?? new Dictionary<int, Java.Lang.Object>())[key] = tag; }
        public IViewParent Parent { get { return parent; } }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public virtual bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool SoundEffectsEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>
        /// Has no effect in this stub.
        /// </summary>
        public void SetScrollContainer(bool isScrollContainer) { }
        public void SetBackgroundColor(Android.Graphics.Color color) { background = color; }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { background = d; }
        public void SetBackgroundResource(int resid) { background = AppResources.Drawable(resid); }

        public T FindViewById<T>(int id) where T : View { return (T)Find(id); }

        internal virtual IEnumerable<View> Children { get { yield break; } }
        internal View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children) { var v = c.Find(id); if (v != null) return v; }
            return null;
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        internal readonly List<View> children = new List<View>();
        protected ViewGroup(Context context) : base(context) { }
        internal override IEnumerable<View> Children { get { return children.ToArray(); } }

        public void AddView(View child)
        {
            // Android throws IllegalStateException here; this stub throws
            // InvalidOperationException with the same message.
            if (child.parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.parent = this;
            children.Add(child);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1, MatchParent = -1, WrapContent = -2;
            /// <summary>
            /// Width is internal here, so app code cannot read or set it, unlike Android, where it
            /// is public like Height.
            /// </summary>
            internal int Width;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Height { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) { return Layouts.Inflate(context, resource, root, attachToRoot); }
    }

    public class Window : Java.Lang.Object
    {
        internal WindowManagerFlags flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { this.flags = (this.flags & ~mask) | (flags & mask); }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }
}
