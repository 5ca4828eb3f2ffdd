// Stand-in for the Android device itself, so that the app runs on this machine without Android: the main thread with its
// message queue, the app's process state (data folder, manifest, permissions, preferences, toasts, opened links) and the
// activity stack with its lifecycle and results. Used by the stand-in's Android types and by stubs/Device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Activity = Android.App.Activity;

namespace StandIn;

/// <summary>The main thread and its message queue; an exception that escapes a message is a crash, as on Android.</summary>
internal sealed class Looper : SynchronizationContext
{
    readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
    readonly Thread _thread;
    readonly Stopwatch _idle = Stopwatch.StartNew();
    bool _running;

    public Looper()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    public override SynchronizationContext CreateCopy() => this;

    public override void Post(SendOrPostCallback d, object state)
    {
        lock (_queue)
        {
            _queue.Enqueue((d, state));
            Monitor.Pulse(_queue);
        }
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == _thread)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Post(s => { try { d(s); } finally { done.Set(); } }, state);
        done.Wait();
    }

    /// <summary>How long the queue has been empty with nothing running (zero while busy).</summary>
    public TimeSpan IdleFor
    {
        get { lock (_queue) return _queue.Count > 0 || _running ? TimeSpan.Zero : _idle.Elapsed; }
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        while (true)
        {
            (SendOrPostCallback d, object s) item;
            lock (_queue)
            {
                while (_queue.Count == 0) Monitor.Wait(_queue);
                item = _queue.Dequeue();
                _running = true;
            }
            try { item.d(item.s); }
            catch (Exception e) { Host.Crash(e); }
            lock (_queue)
            {
                _running = false;
                _idle.Restart();
            }
        }
    }
}

/// <summary>
/// The device: process state and the activity stack. Stack changes run on the main thread in the order they were asked
/// for, after the caller returns, as on Android.
/// </summary>
public static class Host
{
    internal static Looper Looper;
    internal static Assembly AppAssembly;
    internal static Application AppObject;
    internal static string DataDir, PackageName = "", VersionName = "";
    internal static long VersionCode;
    internal static readonly List<Activity> Stack = new List<Activity>();
    internal static readonly List<string> Toasts = new List<string>(), Opened = new List<string>();
    internal static Outside PendingOutside;
    static readonly HashSet<string> _granted = new HashSet<string>();
    static readonly Dictionary<string, Preferences> _prefs = new Dictionary<string, Preferences>();
    static readonly object _out = new object();
    static bool _ended;

    /// <summary>The activity on top of the stack (null when the app has ended).</summary>
    public static Activity CurrentActivity => Stack.LastOrDefault();

    /// <summary>Runs the action on the main thread, after the messages already queued.</summary>
    public static void Post(Action action) => Looper.Post(_ => action(), null);

    /// <summary>Writes one line of device output to standard output.</summary>
    public static void Print(string text)
    {
        lock (_out)
        {
            Console.Out.Write(text + "\n");
            Console.Out.Flush();
        }
    }

    internal static void Crash(Exception e)
    {
        lock (_out)
        {
            Console.Out.Flush();
            Console.Error.WriteLine($"crash: {e.GetType().FullName}: {e.Message}\n{e}");
            Console.Error.Flush();
            Environment.Exit(1);
        }
    }

    /// <summary>
    /// Starts the device (data folder, main thread, the app's resources and manifest) and the launcher activity, then
    /// reads the device input from standard input until it ends or says quit.
    /// </summary>
    public static int Run(Assembly app, Type launcher)
    {
        DataDir = Path.GetFullPath(Environment.GetEnvironmentVariable("FORMS_DEVICE_DATA") ?? "device-data");
        Directory.CreateDirectory(DataDir);
        // SpecialFolder.Personal leads to the data folder, as on Android (on Linux .NET reads it from XDG_DOCUMENTS_DIR).
        Environment.SetEnvironmentVariable("HOME", DataDir);
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDir);
        AppDomain.CurrentDomain.UnhandledException += (s, e) => Crash(e.ExceptionObject as Exception ?? new Exception("unhandled"));
        Network.Watch();

        AppAssembly = app;
        Res.Load(app, AppContext.BaseDirectory);
        var manifest = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
        if (File.Exists(manifest))
        {
            var root = XDocument.Load(manifest).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            PackageName = (string)root.Attribute("package") ?? "";
            VersionName = (string)root.Attribute(android + "versionName") ?? "";
            long.TryParse((string)root.Attribute(android + "versionCode"), out VersionCode);
        }
        var granted = Path.Combine(DataDir, "permissions");
        if (File.Exists(granted)) _granted.UnionWith(File.ReadAllLines(granted));

        Looper = new Looper();
        Application.SynchronizationContext = Looper;
        Application.Context = AppObject = new Application();
        Post(() => Launch(new Intent(AppObject, launcher), -1, null));
        return DeviceInput.Run(Console.In);
    }

    internal static bool IsGranted(string permission)
    {
        lock (_granted) return _granted.Contains(permission);
    }

    internal static ISharedPreferences Preferences(string name)
    {
        lock (_prefs)
        {
            if (!_prefs.TryGetValue(name, out var p)) _prefs[name] = p = new Preferences(Path.Combine(DataDir, "shared_prefs", name + ".json"));
            return p;
        }
    }

    internal static Java.Lang.Object SystemService(string name) =>
        name == Context.LocationService ? Android.Locations.LocationManager.Instance
        : name == Context.InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;

    /// <summary>The activity a context belongs to: the context itself or one it wraps; else the current one.</summary>
    internal static Activity ActivityOf(Context context)
    {
        for (var c = context; c != null; c = (c as ContextWrapper)?.BaseContext)
        {
            if (c is Activity a) return a;
        }
        return CurrentActivity;
    }

    internal static string Label(Activity a) => a.GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? a.GetType().Name;

    /// <summary>
    /// startActivity(ForResult): an intent for an activity type is launched on the main thread after the caller returns;
    /// an intent with only an action goes to an outside app at once, or throws when none would take it.
    /// </summary>
    internal static void StartActivity(Context from, Intent intent, int requestCode, object resultTarget)
    {
        if (intent.Component != null)
        {
            if (!typeof(Activity).IsAssignableFrom(intent.Component)) throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component.FullName);
            Post(() => Launch(intent, requestCode, resultTarget));
            return;
        }
        var uri = intent.Data?.ToString();
        var requester = resultTarget != null ? RequesterOf(resultTarget) : ActivityOf(from);
        var scheme = uri?.Split(':')[0].ToLowerInvariant();
        if (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https" || scheme == "file" || scheme == "content"))
        {
            lock (Opened) Opened.Add(uri);
            Cover(new Outside { Requester = requester, Viewing = uri });
        }
        else if (intent.Action == Android.Provider.MediaStore.ActionImageCapture && resultTarget != null)
        {
            var output = intent.Extras?.Get(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
            Cover(new Outside { Requester = requester, RequestCode = requestCode, Target = resultTarget, Output = output });
        }
        else throw new ActivityNotFoundException($"No Activity found to handle Intent {{ act={intent.Action}{(uri != null ? " dat=" + uri : "")} }}");
    }

    /// <summary>An outside app comes to the front: the activity that started it pauses until it closes.</summary>
    static void Cover(Outside outside)
    {
        PendingOutside = outside;
        Post(() => { if (outside.Requester?.Resumed == true) Pause(outside.Requester); });
    }

    /// <summary>The outside app closes: the camera answers with a picture written to the requested file, or cancelled.</summary>
    internal static void CloseOutside(bool ok)
    {
        var outside = PendingOutside;
        PendingOutside = null;
        if (outside.Viewing == null)
        {
            if (ok && outside.Output != null) Hardware.TakePicture(outside.Output.Path);
            outside.Requester.PendingResults.Add(() => DeliverResult(outside.Target, outside.RequestCode, ok ? Result.Ok : Result.Canceled, null));
        }
        Settle();
    }

    static Activity RequesterOf(object target) =>
        target as Activity ?? (target as AndroidX.Fragment.App.Fragment)?.Activity ?? (target as ResultLauncher)?.Fragment.Activity;

    /// <summary>Creates the activity of the intent on top of the stack (after the intent's flags cleared it) and runs it
    /// up to resumed; the one below pauses.</summary>
    internal static void Launch(Intent intent, int requestCode, object resultTarget)
    {
        _ended = false;
        int clear = (intent.Flags & ActivityFlags.NewTask) != 0 && (intent.Flags & ActivityFlags.ClearTask) != 0 ? 0
            : (intent.Flags & ActivityFlags.ClearTop) != 0 ? Stack.FindIndex(a => a.GetType() == intent.Component) : -1;
        if (clear >= 0)
        {
            foreach (var a in Stack.Skip(clear).ToList()) Destroy(a, false);
        }
        var top = CurrentActivity;
        var activity = (Activity)Activator.CreateInstance(intent.Component);
        activity.Intent = intent;
        activity.Application = AppObject;
        activity.ResultTarget = resultTarget;
        activity.RequestCode = requestCode;
        if (top?.Resumed == true) Pause(top);
        Stack.Add(activity);
        activity.PerformCreate();
        if (CurrentActivity == activity && !activity.Finishing) Resume(activity);
    }

    internal static void Finish(Activity activity)
    {
        activity.Finishing = true;
        Post(() =>
        {
            Destroy(activity, true);
            Settle();
        });
    }

    /// <summary>finishAffinity: this activity and every one below it.</summary>
    internal static void FinishAffinity(Activity activity)
    {
        activity.Finishing = true;
        Post(() =>
        {
            foreach (var a in Stack.Take(Stack.IndexOf(activity) + 1).ToList()) Destroy(a, false);
            Settle();
        });
    }

    /// <summary>recreate: a new instance of the same activity, with the same intent, in its place.</summary>
    internal static void Recreate(Activity activity)
    {
        Post(() =>
        {
            int at = Stack.IndexOf(activity);
            if (at < 0) return;
            if (activity.Resumed) Pause(activity);
            activity.Finishing = true;
            activity.Dialogs.Clear();
            activity.PerformDestroy();
            var fresh = (Activity)Activator.CreateInstance(activity.GetType());
            fresh.Intent = activity.Intent;
            fresh.Application = AppObject;
            fresh.ResultTarget = activity.ResultTarget;
            fresh.RequestCode = activity.RequestCode;
            Stack[at] = fresh;
            fresh.PerformCreate();
            if (CurrentActivity == fresh && !fresh.Finishing) Resume(fresh);
        });
    }

    static void Destroy(Activity activity, bool sendResult)
    {
        if (!Stack.Remove(activity)) return;
        activity.Finishing = true;
        if (activity.Resumed) Pause(activity);
        activity.Dialogs.Clear();
        activity.PerformDestroy();
        if (PendingOutside?.Requester == activity) PendingOutside = null;
        var requester = activity.ResultTarget == null ? null : RequesterOf(activity.ResultTarget);
        if (sendResult && requester != null && Stack.Contains(requester))
        {
            var (target, code, result, data) = (activity.ResultTarget, activity.RequestCode, activity.ResultCode, activity.ResultData);
            requester.PendingResults.Add(() => DeliverResult(target, code, result, data));
        }
    }

    static void DeliverResult(object target, int requestCode, Result result, Intent data)
    {
        switch (target)
        {
            case Activity a: a.PerformActivityResult(requestCode, result, data); break;
            case AndroidX.Fragment.App.Fragment f: f.OnActivityResult(requestCode, result, data); break;
            case ResultLauncher l: l.Callback.OnActivityResult(new AndroidX.Activity.Result.ActivityResult((int)result, data)); break;
        }
    }

    /// <summary>After the stack changed: the top activity gets its results and resumes; an empty stack ends the app.</summary>
    internal static void Settle()
    {
        var top = CurrentActivity;
        if (top == null && !_ended)
        {
            _ended = true;
            Print("ended");
        }
        else if (top != null && !top.Resumed && !top.Finishing && PendingOutside?.Requester != top && _permissionDialog == null) Resume(top);
    }

    static void Pause(Activity activity)
    {
        activity.Resumed = false;
        activity.PerformPause();
    }

    static void Resume(Activity activity)
    {
        var results = activity.PendingResults.ToList();
        activity.PendingResults.Clear();
        results.ForEach(r => r());
        activity.Resumed = true;
        activity.PerformResume();
        activity.ResumeFragments();
    }

    /// <summary>The system's permission dialog: it covers the activity (a pause) until the user allows or denies; allowed
    /// permissions are remembered. The activity gets the result, then resumes.</summary>
    static Android.App.Dialog _permissionDialog;

    internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
    {
        Post(() =>
        {
            if (!Stack.Contains(activity)) return;
            if (activity.Resumed) Pause(activity);
            var dialog = new Android.App.AlertDialog { Context = activity, Title = "Permissions", Message = "Allow " + string.Join(", ", permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1))) + "?", Cancelable = false };
            EventHandler<Android.Content.DialogClickEventArgs> answer = (s, e) =>
            {
                var allowed = e.Which == -1;
                _permissionDialog = null;
                if (allowed)
                {
                    lock (_granted)
                    {
                        _granted.UnionWith(permissions);
                        File.WriteAllLines(Path.Combine(DataDir, "permissions"), _granted.OrderBy(p => p));
                    }
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => allowed ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied).ToArray());
                Post(Settle);
            };
            dialog.SetButtonInternal(-1, "Allow", answer);
            dialog.SetButtonInternal(-2, "Deny", answer);
            _permissionDialog = dialog;
            dialog.Show();
        });
    }
}

/// <summary>An outside app in front of the app: the camera (waiting for the photo input or back) or a viewer (back).</summary>
internal sealed class Outside
{
    public Activity Requester;
    public string Viewing;
    public int RequestCode;
    public object Target;
    public Android.Net.Uri Output;
}

/// <summary>An activity result launcher registered by a fragment.</summary>
internal sealed class ResultLauncher : AndroidX.Activity.Result.ActivityResultLauncher
{
    public AndroidX.Fragment.App.Fragment Fragment;
    public AndroidX.Activity.Result.IActivityResultCallback Callback;

    public override void Launch(Java.Lang.Object input) => Host.StartActivity(Fragment.Activity, (Intent)input, -1, this);
}

/// <summary>SharedPreferences kept in a JSON file in the data folder.</summary>
internal sealed class Preferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
{
    readonly string _path;
    readonly Dictionary<string, string> _values;

    public Preferences(string path)
    {
        _path = path;
        _values = File.Exists(path) ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
    }

    public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }

    public string GetString(string key, string defValue) { lock (_values) return _values.TryGetValue(key, out var v) ? v : defValue; }

    public ISharedPreferencesEditor Edit() => this;

    public ISharedPreferencesEditor PutString(string key, string value)
    {
        lock (_values) _values[key] = value;
        return this;
    }

    public bool Commit()
    {
        lock (_values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, Newtonsoft.Json.JsonConvert.SerializeObject(_values));
        }
        return true;
    }
}

/// <summary>Counts the app's HTTP requests in flight (through the HTTP handler's diagnostic events), for wait.</summary>
internal sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    static int _inFlight;
    public static int InFlight => Volatile.Read(ref _inFlight);

    public static void Watch() => DiagnosticListener.AllListeners.Subscribe(new Network());

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
    }

    public void OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _inFlight);
        else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref _inFlight);
    }

    public void OnCompleted() { }
    public void OnError(Exception error) { }
}
