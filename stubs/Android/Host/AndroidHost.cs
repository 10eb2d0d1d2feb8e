// Stand-in for the Android host: starts the app, runs its one UI thread, keeps the activity stack, the dialogs,
// the toasts and the devices (location, camera, image picker, barcode scanner). Tests and the console drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;

namespace Android.Host
{
    public static partial class AndroidHost
    {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static Thread ui;
        static bool running, busy;
        static long processed;
        static readonly List<Activity> stack = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<string> toasts = new List<string>(), events = new List<string>(), crashes = new List<string>();
        static TaskCompletionSource<ZXing.Result> scan;
        static ZXing.Mobile.MobileBarcodeScanner scanner;
        internal static LocationManager Location = new LocationManager();
        // Each start is a new process: objects of an earlier start (its worker threads) no longer reach the screen.
        internal static int Generation;
        internal static bool Stale(Context c) { return c != null && c.generation != Generation; }

        public static void Start(Assembly app)
        {
            Stop();
            AppResources.Load(app);
            lock (gate)
            {
                stack.Clear(); dialogs.Clear(); toasts.Clear(); events.Clear(); crashes.Clear(); queue.Clear();
                shownToasts = shownEvents = shownCrashes = 0;
                scan = null; Location = new LocationManager();
                running = true;
                Generation++;
            }
            ui = new Thread(Loop) { IsBackground = true, Name = "main" };
            ui.Start();
            Run(() =>
            {
                var types = app.GetTypes();
                var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
                Context ctx = null;
                if (appType != null) { var a = (Application)Activator.CreateInstance(appType, true); a.OnCreate(); ctx = a; }
                var main = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (main == null) throw new InvalidOperationException("no activity has MainLauncher = true");
                StartActivity(ctx, new Intent(ctx, main), -1);
            });
            lock (gate) if (crashes.Count > 0) throw new InvalidOperationException("the app crashed at its start: " + crashes[0]);
        }

        public static void Stop()
        {
            if (ui == null) return;
            lock (gate) { running = false; queue.Clear(); Monitor.PulseAll(gate); }
            if (Thread.CurrentThread != ui) ui.Join(5000);
            ui = null;
            lock (gate) { stack.Clear(); dialogs.Clear(); scan = null; }
        }

        public static Activity Top { get { lock (gate) return stack.LastOrDefault(); } }
        public static Dialog Dialog { get { lock (gate) return dialogs.LastOrDefault(d => !d.hidden); } }
        public static IList<string> Toasts { get { lock (gate) return toasts.ToList(); } }
        // Exceptions the app let through on its UI thread; each one closed the app, as on a phone.
        public static IList<string> Crashes { get { lock (gate) return crashes.ToList(); } }

        static void Loop()
        {
            while (true)
            {
                Action a;
                lock (gate)
                {
                    while (running && queue.Count == 0) Monitor.Wait(gate);
                    if (!running) return;
                    a = queue.Dequeue();
                    busy = true;
                }
                try { a(); }
                catch (Exception e) { Crash(e); }
                finally { lock (gate) { busy = false; processed++; Monitor.PulseAll(gate); } }
            }
        }

        static void Crash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            lock (gate) { crashes.Add(e.GetType().FullName + ": " + e.Message + " " + e.StackTrace); stack.Clear(); dialogs.Clear(); }
        }

        internal static bool OnUiThread { get { return Thread.CurrentThread == ui; } }

        internal static void Post(Action a)
        {
            lock (gate) { if (!running) return; queue.Enqueue(a); Monitor.PulseAll(gate); }
        }

        internal static void OnUi(Action a) { if (OnUiThread) a(); else Post(a); }
        internal static void RunOnUiThread(Action a) { OnUi(a); }

        // Runs the action on the UI thread and waits for it and for what it queued.
        public static void Run(Action action)
        {
            if (OnUiThread) { action(); return; }
            if (!running) throw new InvalidOperationException("the host is not started");
            Exception err = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { err = e; } finally { done.Set(); } });
                if (!done.Wait(60000)) throw new TimeoutException("the UI thread did not run the action");
            }
            WaitIdle(10000);
            if (err != null) ExceptionDispatchInfo.Capture(err).Throw();
        }

        static T Run<T>(Func<T> f) { T r = default(T); Run(() => { r = f(); }); return r; }

        static void WaitIdle(int ms)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            lock (gate)
                while (running && (queue.Count > 0 || busy) && DateTime.UtcNow < end) Monitor.Wait(gate, 20);
        }

        public static bool WaitFor(Func<bool> cond, int ms = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (true)
            {
                if (Run(cond)) return true;
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
        }

        // Waits until the UI thread is idle, stays idle for a moment and no progress dialog is shown.
        static void Settle()
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (DateTime.UtcNow < end)
            {
                WaitIdle(10000);
                long p;
                lock (gate) p = processed;
                Thread.Sleep(60);
                lock (gate)
                    if (queue.Count == 0 && !busy && processed == p && !dialogs.Any(d => d is ProgressDialog)) return;
            }
        }

        // ---- activities ----

        internal static bool Handles(Intent i)
        {
            return i.component != null || i.action == Intent.ActionView || i.action == Android.Provider.MediaStore.ActionImageCapture
                || i.action == Android.Provider.Settings.ActionLocationSourceSettings
                || (i.action == Intent.ActionChooser && i.target != null && i.target.action == Intent.ActionGetContent);
        }

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            if (Stale(from)) return;
            // A missing handler throws InvalidOperationException here, carrying Android's message
            // text, where Android throws ActivityNotFoundException.
            if (!Handles(intent)) throw new InvalidOperationException("ActivityNotFoundException: No Activity found to handle Intent { act=" + intent.action + " }");
            var caller = from as Activity;
            Post(() =>
            {
                if (intent.component != null) Launch(intent);
                else if (intent.action == Android.Provider.MediaStore.ActionImageCapture || intent.action == Intent.ActionChooser)
                {
                    // Camera and picker intents sent without a request code, or from a context
                    // that is not an activity, are dropped here; Android would still open the
                    // camera or picker.
                    if (caller == null || requestCode < 0) return;
                    caller.CallPause();
                    caller.state = Activity.State.Stopped;
                    Post(() => Answer(caller, intent, requestCode));
                }
                else lock (gate) events.Add("opened: " + (intent.Data != null ? intent.Data.ToString() : intent.action));
            });
        }

        // The camera writes a blank photo to the file it was given; the picker answers with a blank image.
        static void Answer(Activity caller, Intent intent, int requestCode)
        {
            if (caller.state == Activity.State.Destroyed) return;
            Intent data = null;
            object output;
            string path;
            if (intent.action == Android.Provider.MediaStore.ActionImageCapture && intent.extras.TryGetValue(Android.Provider.MediaStore.ExtraOutput, out output))
                path = ((Android.Net.Uri)output).FilePath;
            else
            {
                path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "picked-" + Guid.NewGuid() + ".png");
                data = new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(path)) };
            }
            var px = new int[64 * 48];
            for (int i = 0; i < px.Length; i++) px[i] = -1;
            using (var f = new FileStream(path, FileMode.Create)) new Bitmap(64, 48, px).Compress(Bitmap.CompressFormat.Png, 100, f);
            lock (gate) events.Add(data == null ? "camera: photo saved to " + path : "picker: picked " + path);
            caller.CallRestart();
            caller.CallStart();
            // The result is always Ok here, because a person cannot back out of the camera or
            // picker; on Android that gives Canceled.
            caller.CallResult(requestCode, Activity.Result.Ok, data);
            caller.CallResume();
        }

        static void Launch(Intent intent)
        {
            var act = (Activity)Activator.CreateInstance(intent.component);
            // The new activity gets the very Intent object the sender built, so its extras are the
            // sender's own objects, while Android hands over a parceled copy.
            act.Intent = intent;
            var prev = Top;
            List<Activity> cleared;
            // ClearTask takes effect here even without NewTask, while Android honours it only
            // together with NewTask.
            lock (gate) cleared = (intent.flags & ActivityFlags.ClearTask) != 0 ? stack.ToList() : new List<Activity>();
            if (prev != null && prev.state == Activity.State.Resumed) prev.CallPause();
            lock (gate) stack.Add(act);
            act.CallCreate();
            if (!act.finishing) { act.CallStart(); act.CallResume(); }
            if (prev != null && prev.state == Activity.State.Paused)
            {
                prev.state = Activity.State.Stopped;
                if (prev.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) prev.Finish();
            }
            // A new task that clears the old one: the old activities go, top first.
            for (int i = cleared.Count - 1; i >= 0; i--)
            {
                cleared[i].finishing = true;
                lock (gate) { stack.Remove(cleared[i]); dialogs.RemoveAll(d => d.context == cleared[i]); }
                if (cleared[i].state != Activity.State.Destroyed) cleared[i].CallDestroy();
            }
        }

        internal static void Finish(Activity act)
        {
            act.finishing = true;
            if (!Stale(act)) Post(() =>
            {
                if (act.state == Activity.State.Destroyed) return;
                bool wasTop = Top == act;
                if (act.state == Activity.State.Resumed) act.CallPause();
                lock (gate) { stack.Remove(act); dialogs.RemoveAll(d => d.context == act); }
                var next = Top;
                if (wasTop && next != null)
                {
                    if (next.state == Activity.State.Stopped) { next.CallRestart(); next.CallStart(); }
                    if (next.state != Activity.State.Resumed) next.CallResume();
                }
                act.CallDestroy();
            });
        }

        // ---- dialogs, toasts, devices ----

        internal static void Shown(Dialog d) { lock (gate) { dialogs.Remove(d); dialogs.Add(d); } }
        internal static void Gone(Dialog d) { lock (gate) dialogs.Remove(d); }
        internal static void AddToast(string text) { lock (gate) toasts.Add(text); }

        internal static Task<ZXing.Result> BeginScan(ZXing.Mobile.MobileBarcodeScanner s)
        {
            var t = new TaskCompletionSource<ZXing.Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (gate) { scan?.TrySetResult(null); scan = t; scanner = s; }
            return t.Task;
        }

        static void EndScan(string text)
        {
            TaskCompletionSource<ZXing.Result> t;
            lock (gate) { t = scan; scan = null; }
            // The format is always CODE_128, with no raw bytes or result points, whatever the
            // text; a real scan reports what it read.
            t.SetResult(text == null ? null : new ZXing.Result(text, null, null, ZXing.BarcodeFormat.CODE_128));
        }

        public static void SetLocation(double lat, double lng) { Run(() => Location.Set(true, new Location(lat, lng))); }
        public static void LocationOff() { Run(() => Location.Set(false, null)); }
    }
}
