// Stand-in for the Android host: Android.Content as the app calls it (Context, Intent, dialog click arguments).
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        internal int generation = AndroidHost.Generation;
        static readonly PM.PackageManager packageManager = new PM.PackageManager();
        static readonly Res.Resources resources = new Res.Resources();
        static readonly ContentResolver contentResolver = new ContentResolver();

        public virtual void StartActivity(Intent intent) { AndroidHost.StartActivity(this, intent, -1); }
        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }
        public ContentResolver ContentResolver { get { return contentResolver; } }
        public PM.PackageManager PackageManager { get { return packageManager; } }
        public Res.Resources Resources { get { return resources; } }
        /// <summary>
        /// Names other than LocationService give null in this stub; Android returns a service for
        /// them too.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) { return name == LocationService ? AndroidHost.Location : null; }
    }

    [Flags] public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000 }

    public class ContentResolver : Java.Lang.Object { }

    public enum DialogButtonType { Positive = -1 }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        internal string action, type;
        internal Type component;
        internal ActivityFlags flags;
        internal Intent target;
        internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { this.action = action; }
        public Intent(string action, Android.Net.Uri uri) { this.action = action; Data = uri; }
        /// <summary>
        /// Only the activity type is kept, while Android also takes the component's package from
        /// this context.
        /// </summary>
        public Intent(Context packageContext, Type type) { component = type; }

        /// <summary>
        /// The title is dropped here, while Android keeps it in the chooser intent as its title
        /// extra.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) { return new Intent(ActionChooser) { target = target }; }
        public Intent SetAction(string action) { this.action = action; return this; }
        public Intent AddFlags(ActivityFlags flags) { this.flags |= flags; return this; }
        public Intent SetType(string type) { this.type = type; return this; }
        public Android.Net.Uri Data { get; internal set; }

        public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, Android.OS.IParcelable value) { extras[name] = value; return this; }

        object Extra(string name) { object v; return extras.TryGetValue(name, out v) ? v : null; }
        public bool GetBooleanExtra(string name, bool defaultValue) { return Extra(name) is bool b ? b : defaultValue; }
        public int GetIntExtra(string name, int defaultValue) { return Extra(name) is int i ? i : defaultValue; }
    }
}
