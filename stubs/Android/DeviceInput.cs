// Stand-in for the person holding the Android device: the device input (one command a line from standard input, carried
// out on the main thread, answered with "> ok" or "> error: why") and the screen printer, so that the app can be used and
// tested on this machine without Android.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using Activity = Android.App.Activity;

namespace StandIn;

/// <summary>A command the device cannot carry out (the app is not at fault).</summary>
internal sealed class DeviceInputException : Exception
{
    public DeviceInputException(string message) : base(message) { }
}

internal static class DeviceInput
{
    public static int Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            var (command, rest) = Split(line);
            if (command.Length == 0) continue;
            try
            {
                if (command == "quit")
                {
                    Host.Print("> ok");
                    return 0;
                }
                if (command == "wait") Wait();
                else OnMain(() => Execute(command, rest));
                Host.Print("> ok");
            }
            catch (DeviceInputException e)
            {
                Host.Print("> error: " + e.Message);
            }
        }
        return 0;
    }

    /// <summary>Runs a command on the main thread, then lets what it posted run before answering.</summary>
    static void OnMain(Action action)
    {
        DeviceInputException error = null;
        Host.Looper.Send(_ =>
        {
            try { action(); }
            catch (DeviceInputException e) { error = e; }
        }, null);
        Host.Looper.Send(_ => { }, null);
        if (error != null) throw error;
    }

    /// <summary>Until the main queue, the thread pool (queued, finishing or still running work) and the network have been
    /// quiet for 600 ms (longer than the app's typing delays); gives up after 30 s.</summary>
    static void Wait()
    {
        var total = Stopwatch.StartNew();
        var quiet = Stopwatch.StartNew();
        long completed = ThreadPool.CompletedWorkItemCount;
        while (quiet.ElapsedMilliseconds < 600)
        {
            if (total.Elapsed.TotalSeconds > 30) throw new DeviceInputException("still busy after 30 s");
            Thread.Sleep(50);
            long now = ThreadPool.CompletedWorkItemCount;
            if (now != completed || ThreadPool.PendingWorkItemCount > 0 || BusyWorkers > 0 || Network.InFlight > 0 || Host.Looper.IdleFor.TotalMilliseconds < 50) quiet.Restart();
            completed = now;
        }
    }

    /// <summary>The pool's worker threads busy with work now.</summary>
    static int BusyWorkers
    {
        get
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available;
        }
    }

    static void Execute(string command, string rest)
    {
        var (first, second) = Split(rest);
        switch (command)
        {
            case "screen": Host.Print(Screen.Render()); break;
            case "tap": Click(Clickable(Find<View>(first, second.Length > 0 ? Number(second) : 0, "view")), first); break;
            case "row":
                var list = Find<RecyclerView>(first, 0, "list");
                int row = Number(second);
                if (row < 0 || row >= list.Holders.Count || !Screen.Visible(list.Holders[row].ItemView)) throw new DeviceInputException($"{first} has no row {second}");
                Click(list.Holders[row].ItemView, $"row {second}");
                break;
            case "type":
                var field = Enabled(Find<EditText>(first, "text field"), first);
                field.RequestFocus();
                // Sets the whole text in one step, so the field's text-change handling runs once
                // for the final value; typing on a real keyboard changes the text a key at a time,
                // with a change for each key.
                field.Text = second;
                break;
            case "action": Find<EditText>(rest, "text field").RaiseEditorAction(); break;
            case "check": Click(Find<CompoundButton>(rest, "check box"), rest); break;
            case "select":
                var spinner = Enabled(Find<Spinner>(first, "spinner"), first);
                var item = Enumerable.Range(0, spinner.Count).Where(i => spinner.ItemText(i) == second).DefaultIfEmpty(-1).First();
                spinner.Pick(item >= 0 ? item : throw new DeviceInputException($"{first} has no item \"{second}\""));
                break;
            case "seek": Enabled(Find<SeekBar>(first, "seek bar"), first).Drag(Number(second)); break;
            case "press": Press(rest); break;
            case "date":
                var datePicker = Current.Dialogs.LastOrDefault() as DatePickerDialog ?? throw new DeviceInputException("no date picker is open");
                datePicker.Date = DateTime.TryParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : throw new DeviceInputException("date wants YYYY-MM-DD");
                datePicker.Press(-1);
                break;
            case "time":
                var timePicker = Current.Dialogs.LastOrDefault() as TimePickerDialog ?? throw new DeviceInputException("no time picker is open");
                timePicker.Time = TimeSpan.TryParseExact(rest, "hh\\:mm", CultureInfo.InvariantCulture, out var t) ? t : throw new DeviceInputException("time wants HH:MM");
                timePicker.Press(-1);
                break;
            case "menu":
                int id = IdOf(rest);
                var nav = Screen.Shown(Root()).OfType<NavigationView>().FirstOrDefault(n => ((Menu)n.Menu).Items.Any(i => i.ItemId == id && ((Menu)n.Menu).Shows(i)))
                    ?? throw new DeviceInputException($"no menu item {rest} on screen");
                nav.Select(nav.Menu.FindItem(id));
                break;
            case "tab":
                var tabs = Screen.Shown(Root()).OfType<TabLayout>().FirstOrDefault() ?? throw new DeviceInputException("no tabs on screen");
                int tab = Number(rest);
                (tab >= 0 && tab < tabs.Tabs.Count ? tabs.Tabs[tab] : throw new DeviceInputException($"no tab {rest}")).Select();
                break;
            case "home": Home(); break;
            case "back": Back(); break;
            case "scan": if (!Hardware.Scan(rest)) throw new DeviceInputException("no scan is waiting"); break;
            case "photo":
                if (Host.PendingOutside?.Viewing != null || Host.PendingOutside == null) throw new DeviceInputException("no camera request is waiting");
                Host.CloseOutside(true);
                break;
            case "sign": if (!Hardware.Sign()) throw new DeviceInputException("no signature pad on screen"); break;
            case "location": Hardware.Location(Coordinate(first), Coordinate(second)); break;
            case "maptap": if (!Hardware.MapTap(Coordinate(first), Coordinate(second))) throw new DeviceInputException("no map on screen"); break;
            case "token": Host.Print("token: " + Hardware.NewPushToken()); break;
            case "network": Hardware.Network(rest == "on" ? true : rest == "off" ? false : throw new DeviceInputException("network wants on or off")); break;
            case "start":
                var type = Host.AppAssembly.GetTypes().FirstOrDefault(t => t.Name == rest && typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract)
                    ?? throw new DeviceInputException($"no activity {rest}");
                Host.Launch(new Android.Content.Intent(Host.AppObject, type), -1, null);
                break;
            default: throw new DeviceInputException($"unknown command {command}");
        }
    }

    static Activity Current => Host.CurrentActivity ?? throw new DeviceInputException("the app has ended");

    /// <summary>What the user can touch: the open dialog's content, else the activity's window.</summary>
    static View Root()
    {
        var activity = Current;
        if (Host.PendingOutside != null) throw new DeviceInputException(Host.PendingOutside.Viewing != null ? "a viewer is open (back)" : "the camera is open (photo or back)");
        if (Hardware.ScanPending) throw new DeviceInputException("the scanner is open (scan TEXT or back)");
        var dialog = activity.Dialogs.LastOrDefault();
        if (dialog == null) return activity.Root;
        return dialog.ContentView ?? throw new DeviceInputException("a dialog is open (press a button or back)");
    }

    static int IdOf(string name) => Res.Id("Id", name) ?? throw new DeviceInputException($"unknown id {name}");

    /// <summary>The n-th view on screen with that id, of the type the command needs.</summary>
    static T Find<T>(string name, int n, string what) where T : View
    {
        int id = IdOf(name);
        var view = Screen.Shown(Root()).Where(v => v.Id == id).Skip(n).FirstOrDefault() ?? throw new DeviceInputException($"no {name}{(n > 0 ? " " + n : "")} on screen");
        return view as T ?? throw new DeviceInputException($"{name} is not a {what}");
    }

    /// <summary>The view named ID (the first one on screen) or ID:N (the N-th one, from 0).</summary>
    static T Find<T>(string name, string what) where T : View
    {
        int colon = name.LastIndexOf(':');
        return colon < 0 ? Find<T>(name, 0, what) : Find<T>(name.Substring(0, colon), Number(name.Substring(colon + 1)), what);
    }

    static T Enabled<T>(T view, string name) where T : View => view.Enabled ? view : throw new DeviceInputException($"{name} is disabled");

    static void Click(View view, string name) => Enabled(view, name).PerformClick();

    /// <summary>Where a tap lands: a button or text field takes it; another view with no click handler passes it up to
    /// the nearest parent that has one (if any).</summary>
    static View Clickable(View view)
    {
        for (var v = view; v != null; v = v.Parent as View)
        {
            if (v.HasClickHandler || v is Button || v is EditText) return v;
        }
        return view;
    }

    /// <summary>A button of the open dialog by its text; with no dialog, a button on screen by its text.</summary>
    static void Press(string text)
    {
        var dialog = Current.Dialogs.LastOrDefault();
        if (dialog != null && dialog.ContentView == null)
        {
            var button = dialog.Buttons.FirstOrDefault(b => b.Text == text);
            if (button.Text == null) throw new DeviceInputException($"the dialog has no button \"{text}\"");
            dialog.Press(button.Which);
            return;
        }
        var view = Screen.Shown(Root()).FirstOrDefault(v => v is TextView t && t.Text == text && (v is Button || v.HasClickHandler));
        Click(view ?? throw new DeviceInputException($"no button \"{text}\" on screen"), text);
    }

    /// <summary>The toolbar's navigation (Up) button, or a view with the id home.</summary>
    static void Home()
    {
        var toolbar = (Current as AndroidX.AppCompat.App.AppCompatActivity)?.SupportToolbar;
        var shown = Screen.Shown(Root()).ToList();
        if (toolbar != null && shown.Contains(toolbar))
        {
            toolbar.RaiseNavigationClick();
            return;
        }
        Click(shown.FirstOrDefault(v => v.Id != 0 && v.Id == Res.Id("Id", "home")) ?? throw new DeviceInputException("no home button on screen"), "home");
    }

    /// <summary>Back: closes an outside app, else a cancelable dialog, else pops a fragment, else finishes.</summary>
    static void Back()
    {
        var activity = Current;
        var dialog = activity.Dialogs.LastOrDefault();
        if (Host.PendingOutside != null) Host.CloseOutside(false);
        else if (Hardware.ScanPending) Hardware.CancelScan();
        else if (dialog != null)
        {
            // Calls Dismiss here, while Android's back key on a cancelable dialog calls cancel(),
            // which also runs the dialog's cancel listener before dismissing it.
            if (dialog.Cancelable) dialog.Dismiss();
        }
        else if (activity is AndroidX.Fragment.App.FragmentActivity fa && fa.SupportFragmentManager.BackStackEntryCount > 0) fa.SupportFragmentManager.PopBackStack();
        else activity.Finish();
    }

    static (string, string) Split(string s)
    {
        s = s.Trim();
        int space = s.IndexOf(' ');
        return space < 0 ? (s, "") : (s.Substring(0, space), s.Substring(space + 1).Trim());
    }

    static int Number(string s) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : throw new DeviceInputException($"not a number: {s}");

    static double Coordinate(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : throw new DeviceInputException("wants LAT LNG");
}

/// <summary>The screen as text: the activity and its title, the visible views, dialogs, toasts and opened links.</summary>
internal static class Screen
{
    /// <summary>Visible, and not moved off the screen sideways.</summary>
    public static bool Visible(View view) =>
        view.Visibility == ViewStates.Visible && Math.Abs(view.TranslationX) < view.Context.Resources.DisplayMetrics.WidthPixels;

    /// <summary>Whether a view is on the screen now: shown in the current activity's window (or its open dialog), with no
    /// outside app in front.</summary>
    public static bool IsOnScreen(View view)
    {
        var activity = Host.CurrentActivity;
        if (activity == null || Host.PendingOutside != null) return false;
        var dialog = activity.Dialogs.LastOrDefault();
        View v = view;
        for (; v.Parent is ViewGroup parent; v = parent)
        {
            if (!Visible(v) || !parent.Shows(v)) return false;
        }
        return Visible(v) && (dialog == null ? v == activity.Root : v == dialog.ContentView);
    }

    /// <summary>The views shown below a root, in tree order (a pager shows only its current page).</summary>
    public static IEnumerable<View> Shown(View view)
    {
        if (!Visible(view)) yield break;
        yield return view;
        if (view is not ViewGroup group) yield break;
        foreach (var child in group.Children.ToArray().Where(group.Shows))
        {
            foreach (var v in Shown(child)) yield return v;
        }
    }

    public static string Render()
    {
        var sb = new StringBuilder();
        var activity = Host.CurrentActivity;
        if (activity == null) sb.Append("ended\n");
        else
        {
            var toolbar = (activity as AndroidX.AppCompat.App.AppCompatActivity)?.SupportToolbar;
            sb.Append(activity.GetType().Name).Append(Q(toolbar != null ? toolbar.Title : Host.Label(activity)));
            if (toolbar?.Subtitle != null) sb.Append(Q(toolbar.Subtitle));
            sb.Append('\n');
            foreach (var child in activity.Root.Children.ToArray()) Tree(sb, child, 1);
            foreach (var dialog in activity.Dialogs.ToArray()) DialogLines(sb, dialog);
            if (Host.PendingOutside is Outside outside) sb.Append(outside.Viewing != null ? "viewer: " + outside.Viewing : "camera: waiting for a photo").Append('\n');
            if (Hardware.ScanPending) sb.Append("scanner: waiting for a code\n");
        }
        lock (Host.Toasts)
        {
            foreach (var t in Host.Toasts) sb.Append("toast:").Append(Q(t)).Append('\n');
            Host.Toasts.Clear();
        }
        lock (Host.Opened)
        {
            foreach (var o in Host.Opened) sb.Append("opened: ").Append(o).Append('\n');
            Host.Opened.Clear();
        }
        return sb.ToString().TrimEnd('\n');
    }

    static void Tree(StringBuilder sb, View view, int depth)
    {
        if (!Visible(view)) return;
        var line = Line(view);
        if (line != null) sb.Append(' ', 2 * depth++).Append(line).Append('\n');
        if (view is RecyclerView list)
        {
            var holders = list.Holders.ToArray();
            for (int i = 0; i < holders.Length; i++)
            {
                if (!Visible(holders[i].ItemView)) continue;
                sb.Append(' ', 2 * depth).Append("row ").Append(i).Append('\n');
                Tree(sb, holders[i].ItemView, depth + 1);
            }
            return;
        }
        if (view is ViewGroup group)
        {
            foreach (var child in group.Children.ToArray().Where(group.Shows)) Tree(sb, child, depth);
        }
        if (view is NavigationView nav && nav.Menu is Menu menu)
        {
            foreach (var item in menu.Items.Where(menu.Shows))
            {
                sb.Append(' ', 2 * depth).Append("menu ").Append(Res.Name("Id", item.ItemId)).Append(Q(item.Title)).Append('\n');
                if (item.ActionView != null) Tree(sb, item.ActionView, depth + 1);
            }
        }
    }

    /// <summary>A view's line: its id, its type and its state; null for a view with neither id nor content.</summary>
    static string Line(View view)
    {
        var id = view.Id != 0 ? Res.Name("Id", view.Id) : null;
        var state = new StringBuilder();
        switch (view)
        {
            case AndroidX.AppCompat.Widget.Toolbar toolbar:
                state.Append(Q(toolbar.Title)).Append(toolbar.Subtitle != null ? Q(toolbar.Subtitle) : "");
                break;
            case TextView text:
                if (text.Text.Length > 0 || id != null) state.Append(Q(text.Text));
                if (text.Text.Length == 0 && !string.IsNullOrEmpty(text.Hint)) state.Append(" hint=").Append(Q(text.Hint).TrimStart());
                if (text is CompoundButton { Checked: true }) state.Append(" checked");
                break;
            case ProgressBar bar: state.Append($" {bar.Progress}/{bar.Max}"); break;
            case Spinner spinner: if (spinner.SelectedPosition >= 0) state.Append(Q(spinner.ItemText(spinner.SelectedPosition))); break;
            case ImageView image: if (image.HasImage) state.Append(" image"); break;
            case TabLayout tabs:
                foreach (var tab in tabs.Tabs) state.Append(" [").Append(tab.Text).Append(']').Append(tab == tabs.Selected ? "*" : "");
                break;
        }
        if (view is Android.Gms.Maps.MapView && Android.Gms.Maps.GoogleMap.Of(view) is Android.Gms.Maps.GoogleMap map) state.Append(map.Describe());
        if (view.BackgroundColor is Android.Graphics.Color bg) state.Append(" bg=").Append(Hex(bg));
        if ((view as TextView)?.TextColor is Android.Graphics.Color fg) state.Append(" text=").Append(Hex(fg));
        if (id == null && state.Length == 0) return null;
        if (!view.Enabled) state.Append(" disabled");
        return (id != null ? id + " " : "") + view.GetType().Name + state;
    }

    static void DialogLines(StringBuilder sb, Dialog dialog)
    {
        if (dialog is DatePickerDialog date) sb.Append("dialog: date ").Append(date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        else if (dialog is TimePickerDialog time) sb.Append("dialog: time ").Append(time.Time.ToString("hh\\:mm", CultureInfo.InvariantCulture));
        else sb.Append(dialog is Google.Android.Material.BottomSheet.BottomSheetDialog ? "sheet:" : "dialog:")
            .Append(dialog.Title != null ? Q(dialog.Title) : "").Append(dialog.Message != null ? Q(dialog.Message) : "");
        foreach (var b in dialog.Buttons.OrderBy(b => -b.Which)) sb.Append(" [").Append(b.Text).Append(']');
        sb.Append('\n');
        if (dialog.ContentView != null) Tree(sb, dialog.ContentView, 1);
    }

    /// <summary>#rrggbb, or #aarrggbb when not opaque.</summary>
    static string Hex(Android.Graphics.Color c) => c.A == 255 ? $"#{c.R:x2}{c.G:x2}{c.B:x2}" : $"#{c.A:x2}{c.R:x2}{c.G:x2}{c.B:x2}";

    static string Q(string text) => " \"" + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
}
