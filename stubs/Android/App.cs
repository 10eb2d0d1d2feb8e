// Stand-in for the Android host: Android.App as the app calls it. Lifecycle, dialogs and threads are run by
// Android.Host.AndroidHost.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Imitates the Android.App activity, dialog and attribute classes: lifecycle calls, finishing,
    /// starting activities and UI-thread work go through AndroidHost, and dialogs keep their own
    /// showing, hidden and canceled flags.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    public class Application : Context
    {
        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        /// <summary>
        /// Only Ok is defined here, unlike Android, which also has Canceled (0) and FirstUser (1).
        /// </summary>
        public enum Result { Ok = -1 }

        internal enum State { Created, Resumed, Paused, Stopped, Destroyed }
        internal State state;
        internal bool finishing;
        internal View content;
        readonly Window window = new Window();

        public Intent Intent { get; set; }
        public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
        public Window Window { get { return window; } }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() { Finish(); }
        public virtual void OnContentChanged() { }

        internal void CallCreate() { OnCreate(null); }
        internal void CallStart() { OnStart(); }
        internal void CallRestart() { OnRestart(); }
        internal void CallResume() { OnResume(); state = State.Resumed; }
        internal void CallPause() { OnPause(); state = State.Paused; }
        internal void CallDestroy() { OnDestroy(); state = State.Destroyed; }
        internal void CallResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

        internal int theme;
        public void SetTheme(int resid) { theme = resid; }
        public void SetContentView(int layoutResID) { content = Layouts.Inflate(this, layoutResID, null, false); }
        public T FindViewById<T>(int id) where T : View { return (T)(content == null ? null : content.Find(id)); }
        public void Finish() { AndroidHost.Finish(this); }
        public void StartActivityForResult(Intent intent, int requestCode) { AndroidHost.StartActivity(this, intent, requestCode); }
        /// <summary>
        /// When the host marks the activity stale, the action is dropped here, unlike Android,
        /// which runs or posts it anyway.
        /// </summary>
        public void RunOnUiThread(Action action) { if (!AndroidHost.Stale(this)) AndroidHost.RunOnUiThread(action); }
    }

    public class Dialog : Java.Lang.Object
    {
        internal readonly Context context;
        internal View content;
        internal string title;
        internal bool showing, hidden, cancelable = true, canceled;

        /// <summary>
        /// themeResId is ignored in this stub, unlike Android, which applies that theme to the
        /// dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) { this.context = context; }
        internal Dialog(Context context) { this.context = context; }

        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;

        public T FindViewById<T>(int id) where T : View { return (T)(content == null ? null : content.Find(id)); }
        public void SetContentView(int layoutResID) { content = Layouts.Inflate(context, layoutResID, null, false); }
        public void SetTitle(string title) { this.title = title; }
        public void SetCancelable(bool flag) { cancelable = flag; }
        public void Show() { if (!AndroidHost.Stale(context)) AndroidHost.OnUi(() => { hidden = false; if (!showing) { showing = true; canceled = false; AndroidHost.Shown(this); } }); }
        public void Hide() { AndroidHost.OnUi(() => hidden = true); }
        public void Cancel()
        {
            AndroidHost.OnUi(() =>
            {
                if (showing && !canceled) { canceled = true; CancelEvent?.Invoke(this, EventArgs.Empty); }
                Dismiss();
            });
        }
        public void Dismiss()
        {
            AndroidHost.OnUi(() =>
            {
                if (!showing) return;
                showing = false;
                AndroidHost.Gone(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class AlertDialog : Dialog
    {
        internal string message;
        internal string[] items;
        internal EventHandler<DialogClickEventArgs> itemHandler;
        internal readonly SortedDictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new SortedDictionary<int, KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
        internal AlertDialog(Context context) : base(context) { }

        // Pressing a button or picking an item runs its handler and then closes the dialog.
        internal void Click(int which)
        {
            var h = which >= 0 ? itemHandler : buttons[which].Value;
            h?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;
            public Builder(Context context) { d = new AlertDialog(context); }
            public Builder SetTitle(string title) { d.title = title; return this; }
            public Builder SetMessage(string message) { d.message = message; return this; }
            public Builder SetCancelable(bool cancelable) { d.cancelable = cancelable; return this; }
            public Builder SetView(View view) { d.content = view; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { d.items = items; d.itemHandler = handler; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(-1, text, handler); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(-2, text, handler); }
            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                d.buttons[which] = new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler);
                return this;
            }
            public AlertDialog Create()
            {
                var a = new AlertDialog(d.context) { title = d.title, message = d.message, cancelable = d.cancelable, content = d.content, items = d.items, itemHandler = d.itemHandler };
                foreach (var b in d.buttons) a.buttons[b.Key] = b.Value;
                return a;
            }
            public AlertDialog Show() { var a = Create(); a.Show(); return a; }
        }
    }

    /// <summary>
    /// Only Horizontal is defined here, unlike Android, which also has Spinner (0).
    /// </summary>
    public enum ProgressDialogStyle { Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        internal ProgressDialogStyle style;
        public ProgressDialog(Context context) : base(context) { }
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var p = new ProgressDialog(context) { title = title, message = message, Indeterminate = indeterminate, cancelable = cancelable };
            p.Show();
            return p;
        }
        public void SetMessage(string message) { this.message = message; }
        public void SetProgressStyle(ProgressDialogStyle style) { this.style = style; }
        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> callBack;
        internal DateTime date;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            this.callBack = callBack;
            date = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        // The person picks a date and presses Done: the callback gets it, then the dialog closes.
        internal void Pick(DateTime day)
        {
            date = day;
            callBack?.Invoke(this, new DateSetEventArgs(day));
            Dismiss();
        }

        public class DateSetEventArgs : EventArgs
        {
            internal DateSetEventArgs(DateTime date) { Date = date; }
            public DateTime Date { get; }
        }
    }
}
