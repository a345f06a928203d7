// Part of the Android stand-in: the device API, holding the back stack and dialogs and playing the person with the phone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Android.Device
{
    public sealed class Phone
    {
        static Phone current;
        internal static string DataDir = Path.GetFullPath(".device-data");
        internal static readonly IBinder WindowToken = new Android.OS.Binder();
        static readonly TimeSpan QuietTime = TimeSpan.FromMilliseconds(150);
        static readonly TimeSpan TimeLimit = TimeSpan.FromSeconds(20);

        internal readonly UiLoop Ui;
        readonly List<Activity> stack = new List<Activity>();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly List<string> log = new List<string>();
        readonly Dictionary<Activity, int> life = new Dictionary<Activity, int>();
        readonly HashSet<Activity> stopped = new HashSet<Activity>();

        public Phone(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir ?? ".device-data");
            Directory.CreateDirectory(DataDir);
            HttpWatch.Start();
            Ui = new UiLoop(e => Report(e));
            current = this;
        }

        internal static Phone Current => current ?? throw new InvalidOperationException("No device: create an Android.Device.Phone first.");

        public bool Ended { get; private set; }

        /// <summary>
        /// With no Phone created yet, the action runs at once on the calling thread. An Android
        /// Handler always queues it for its looper instead.
        /// </summary>
        internal static void Post(Action action)
        {
            if (current == null)
                action();
            else
                current.Ui.Post(action);
        }

        internal void Log(string line)
        {
            lock (log)
                log.Add(line);
        }

        internal void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
                e = t.InnerException;
            var at = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0 && !l.StartsWith("at Android.") && !l.StartsWith("at AndroidX.") && !l.StartsWith("at System."));
            Log("error: " + e.GetType().FullName + ": " + e.Message + (at != null ? " (" + at + ")" : ""));
        }

        #region Start and commands

        // As Android does: the [Application] class if the app has one, then the MainLauncher activity.
        public string Start(Assembly app)
        {
            AppResources.Use(app);
            return Do(() =>
            {
                var appType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
                // Without an [Application] type, no Application instance is made here and no
                // OnCreate runs. Android always creates one, using the base Application class when
                // the app declares none.
                if (appType != null)
                {
                    var application = (Application)Activator.CreateInstance(appType);
                    Application.Use(application);
                    application.OnCreate();
                }
                var main = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    ?? throw new InvalidOperationException("The app has no activity with MainLauncher = true.");
                StartActivity(new Intent(Application.Context, main) { Action = Intent.ActionMain }, null, -1);
            });
        }

        public string Run(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int N(int i) => args.Length > i ? int.Parse(args[i]) : 0;
            if (args.Length == 0 && Array.IndexOf(new[] { "tap", "type", "item", "check", "dialog", "web", "scan" }, command) >= 0)
                return "usage: " + command + " needs an argument";
            try
            {
                return Run(command, rest, args, N);
            }
            catch (FormatException)
            {
                return "usage: N must be a number";
            }
        }

        string Run(string command, string rest, string[] args, Func<int, int> N)
        {
            switch (command)
            {
                case "":
                    return "";
                case "screen":
                    return Screen();
                case "tap":
                    return Tap(args[0], N(1));
                case "type":
                    return Type(args[0], rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "");
                case "item":
                    return Item(args[0], N(1));
                case "check":
                    return Check(args[0], N(1));
                case "dialog":
                    return Dialog(rest);
                case "web":
                    return Web(args[0], args.Length > 1 ? args[1] : "");
                case "gps":
                    return args.Length < 2 ? "usage: gps LAT LNG" : Gps(double.Parse(args[0], CultureInfo.InvariantCulture), double.Parse(args[1], CultureInfo.InvariantCulture));
                case "scan":
                    return Do(() => Camera.Show(rest));
                case "back":
                    return Back();
                case "quit":
                    Ended = true;
                    return "bye";
                default:
                    return "unknown command: " + command + " (screen, tap ID [N], type ID TEXT, item ID N, check ID [N], dialog TEXT, web ID URL, gps LAT LNG, scan CODE, back, quit)";
            }
        }

        // Runs one action of the person on the UI thread, waits until the app is idle, and tells what happened.
        string Do(Action action)
        {
            lock (log)
                log.Clear();
            try
            {
                Ui.Invoke(action);
            }
            catch (DeviceException e)
            {
                Log(e.Message);
            }
            catch (Exception e)
            {
                Report(e);
            }
            if (!Ui.WaitIdle(QuietTime, TimeLimit, () => dialogs.Count > 0 || Camera.Waiting))
                Log("still busy after " + TimeLimit.TotalSeconds + " s");
            lock (log)
                return string.Join(Environment.NewLine, log);
        }

        public string Tap(string id, int n = 0) => Do(() =>
        {
            var view = Find(id, n);
            NeedEnabled(view, id);
            // As a touch: the view or the nearest parent that takes clicks; a list row without its own click is an item click.
            for (var v = view; v != null; v = v.ParentGroup)
            {
                if (v.PerformClick() || v is CompoundButton)
                    return;
                if (v.ParentGroup is AdapterView list && list.Rows.Contains(v))
                {
                    list.PerformItemClick(list.Rows.IndexOf(v));
                    return;
                }
            }
            throw new DeviceException("tapping " + id + " does nothing");
        });

        // TEXT ending in \n also presses the keyboard's action key (EditorAction).
        public string Type(string id, string text, int n = 0) => Do(() =>
        {
            var view = Find(id, n) as TextView ?? throw new DeviceException(id + " is not a text field");
            NeedEnabled(view, id);
            var submit = text.EndsWith("\\n");
            view.RequestFocus();
            Android.Views.InputMethods.InputMethodManager.Focused();
            // As on Android, typing clears the field's error; one the app sets on the change stays.
            view.Error = null;
            // The field's whole content is replaced in one step. Typing on an Android keyboard
            // inserts at the cursor, character by character.
            view.Text = submit ? text.Substring(0, text.Length - 2) : text;
            // With no ImeOptions set, this always sends Done. Android's TextView picks Next
            // instead when another view can take focus after this field.
            if (submit)
                view.OnEditorAction(view.ImeOptions == 0 ? Android.Views.InputMethods.ImeAction.Done : view.ImeOptions);
        });

        public string Item(string id, int n) => Do(() =>
        {
            var view = Find(id, 0);
            if (view is AdapterView list)
            {
                if (n < 0 || n >= list.Count)
                    throw new DeviceException(id + " has " + list.Count + " rows");
                list.PerformItemClick(n);
            }
            else if (view is RecyclerView recycler)
            {
                var rows = recycler.Rows;
                if (n < 0 || n >= rows.Count)
                    throw new DeviceException(id + " has " + rows.Count + " rows");
                if (!rows[n].PerformClick())
                    throw new DeviceException("row " + n + " of " + id + " does nothing when tapped");
            }
            else if (view is AndroidX.ViewPager.Widget.ViewPager pager && pager.Adapter != null)
            {
                // A swipe to page n.
                if (n < 0 || n >= pager.Adapter.Count)
                    throw new DeviceException(id + " has " + pager.Adapter.Count + " pages");
                pager.CurrentItem = n;
            }
            else
                throw new DeviceException(id + " is not a list");
        });

        public string Check(string id, int n = 0) => Do(() =>
        {
            var view = Find(id, n) as CompoundButton ?? throw new DeviceException(id + " is not a check box or radio button");
            NeedEnabled(view, id);
            view.PerformClick();
        });

        public string Dialog(string buttonText) => Do(() =>
        {
            var dialog = dialogs.LastOrDefault() ?? throw new DeviceException("no dialog is open");
            if (dialog is AlertDialog alert)
            {
                var button = alert.Buttons.FirstOrDefault(b => string.Equals(b.Value.Text, buttonText, StringComparison.OrdinalIgnoreCase));
                if (button.Value.Text != null)
                {
                    alert.Press(button.Key);
                    return;
                }
            }
            var view = Shown(dialog.ContentFrame).OfType<TextView>().FirstOrDefault(t => string.Equals(t.Text, buttonText, StringComparison.OrdinalIgnoreCase))
                ?? throw new DeviceException("the dialog has no button " + buttonText);
            view.PerformClick();
        });

        public string Web(string id, string url) => Do(() =>
        {
            var view = Find(id, 0) as WebView ?? throw new DeviceException(id + " is not a web view");
            view.Navigate(url);
        });

        // A GPS fix at that place, standing still, for the apps listening to the location service.
        public string Gps(double latitude, double longitude) => Do(() =>
            Android.Locations.LocationManager.Instance.Fix(new Android.Locations.Location(Android.Locations.LocationManager.GpsProvider) { Latitude = latitude, Longitude = longitude }));

        public string Back() => Do(() =>
        {
            var dialog = dialogs.LastOrDefault();
            if (dialog != null)
            {
                // Android ignores Back without a word while a dialog that is not cancelable is
                // open. Here it is reported as a message in the output instead.
                if (!dialog.Cancelable)
                    throw new DeviceException("the dialog cannot be cancelled");
                dialog.Cancel();
                Log("dialog cancelled");
                return;
            }
            var top = stack.LastOrDefault() ?? throw new DeviceException("no activity");
            top.OnBackPressed();
        });

        View Find(string id, int n)
        {
            var hash = id.IndexOf('#');
            if (hash > 0)
            {
                n = int.Parse(id.Substring(hash + 1));
                id = id.Substring(0, hash);
            }
            // A view without an id goes by the type name that the screen prints for it.
            var idValue = AppResources.Id("Id", id);
            var dialog = dialogs.LastOrDefault();
            var root = dialog != null ? dialog.ContentFrame : stack.LastOrDefault()?.ContentFrame ?? throw new DeviceException("no activity");
            var found = Shown(root).Where(v => idValue != 0 ? v.Id == idValue : v.Id == 0 && v.GetType().Name == id).ToList();
            if (n < found.Count)
                return found[n];
            throw new DeviceException(found.Count == 0 ? "no " + id + " on the " + (dialog != null ? "open dialog" : "screen") : "only " + found.Count + " views " + id);
        }

        static IEnumerable<View> Shown(View view)
        {
            if (view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            foreach (var child in view.Children)
                foreach (var v in Shown(child))
                    yield return v;
        }

        static void NeedEnabled(View view, string id)
        {
            if (!view.Enabled)
                throw new DeviceException(id + " is disabled");
        }

        sealed class DeviceException : Exception
        {
            public DeviceException(string message) : base(message)
            {
            }
        }

        #endregion

        #region Screen

        // The top window once the app is idle, after anything that happened meanwhile.
        public string Screen()
        {
            var happened = Do(() =>
            {
            });
            var screen = Ui.Invoke(Render);
            return happened.Length > 0 ? happened + Environment.NewLine + screen : screen;
        }

        string Render()
        {
            var sb = new StringBuilder();
            var top = stack.LastOrDefault();
            if (top == null)
                return "no activity (the app has ended)";
            sb.AppendLine(top.GetType().Name);
            Render(top.ContentFrame, 1, null, sb);
            var dialog = dialogs.LastOrDefault();
            if (dialog != null)
            {
                sb.AppendLine("dialog" + (dialog.Title != null ? ": " + dialog.Title : ""));
                if (dialog is AlertDialog alert)
                {
                    if (!string.IsNullOrEmpty(alert.MessageText))
                        sb.AppendLine("  " + Escape(alert.MessageText));
                    sb.AppendLine("  " + Buttons(alert));
                }
                Render(dialog.ContentFrame, 1, null, sb);
            }
            return sb.ToString().TrimEnd();
        }

        static string Escape(string s) => s.Replace("\r", "").Replace("\n", "\\n");

        static string Buttons(AlertDialog alert) => string.Join(" ", alert.Buttons.Values.Select(b => "[" + b.Text + "]"));

        void Render(View view, int depth, string prefix, StringBuilder sb)
        {
            if (view.Visibility != ViewStates.Visible)
                return;
            var line = Describe(view);
            var print = prefix != null || view.Id != 0 || line.Length > 0 || view.HasClickHandler;
            if (print)
            {
                sb.Append(' ', depth * 2).Append(prefix);
                if (view.Id != 0)
                    sb.Append(AppResources.Name("Id", view.Id)).Append(' ');
                sb.Append(view.GetType().Name).Append(line).AppendLine(view.Enabled ? "" : " disabled");
            }
            var rows = view is AdapterView list ? list.Rows : view is RecyclerView recycler ? recycler.Rows : new List<View>();
            var next = print ? depth + 1 : depth;
            foreach (var child in view.Children)
            {
                var row = rows.IndexOf(child);
                Render(child, next, row < 0 ? null : (view is AbsSpinner s && s.SelectedItemPosition == row ? "*" : "") + "[" + row + "] ", sb);
            }
        }

        static string Describe(View view)
        {
            var s = new StringBuilder();
            if (view is TextView t)
            {
                if (t.Text.Length > 0)
                    s.Append(" \"").Append(Escape(t.Text)).Append('"');
                else if (!string.IsNullOrEmpty(t.Hint))
                    s.Append(" hint=\"").Append(Escape(t.Hint)).Append('"');
                if (!string.IsNullOrEmpty(t.Error))
                    s.Append(" error=\"").Append(Escape(t.Error)).Append('"');
            }
            if (view is CompoundButton c)
                s.Append(c.Checked ? " [x]" : " [ ]");
            if (view is AbsSpinner spinner)
                s.Append(" selected=").Append(spinner.SelectedItemPosition);
            if (view is WebView web)
                s.Append(web.Data != null ? " html=\"" + Escape(Android.Text.Html.FromHtml(web.Data).ToString()) + "\"" : " url=" + web.Url);
            if (view is AndroidX.ViewPager.Widget.ViewPager pager && pager.Adapter != null)
                s.Append(" page ").Append(pager.CurrentItem).Append(" of ").Append(pager.Adapter.Count);
            return s.ToString();
        }

        #endregion

        #region Activities and dialogs

        internal void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            // An intent with no component is only logged, so no activity starts and no result ever
            // reaches the caller. Android would resolve such an intent to another app or throw
            // ActivityNotFoundException.
            if (intent.Component == null)
            {
                var text = (intent.Action + " " + intent.Data).Trim();
                Log("sent to another app: " + text);
                return;
            }
            Ui.Post(() => Launch(intent, caller, requestCode));
        }

        // Life: 1 created (or stopped), 2 started (or paused), 3 resumed, 0 destroyed.
        void Move(Activity a, int target)
        {
            var state = life.GetValueOrDefault(a);
            while (state < target)
            {
                if (state == 0)
                    a.PerformCreate();
                else if (state == 1)
                    a.PerformStart(stopped.Contains(a));
                else
                    a.PerformResume();
                life[a] = ++state;
            }
            while (state > target)
            {
                if (state == 3)
                    a.PerformPause();
                else if (state == 2)
                {
                    a.PerformStop();
                    stopped.Add(a);
                }
                else
                {
                    life.Remove(a);
                    stopped.Remove(a);
                    a.PerformDestroy();
                    return;
                }
                life[a] = --state;
            }
        }

        // A SingleTop activity already there gets the intent instead of a new instance.
        void BringBack(Activity activity, Intent intent)
        {
            Move(activity, 2);
            activity.PerformNewIntent(intent);
            Move(activity, 3);
        }

        void Launch(Intent intent, Activity caller, int requestCode)
        {
            var top = stack.LastOrDefault();
            var flags = intent.Flags;
            if (flags.HasFlag(ActivityFlags.ClearTop))
            {
                var existing = stack.LastOrDefault(a => a.GetType() == intent.Component && !a.IsFinishing);
                if (existing != null)
                {
                    foreach (var above in stack.Skip(stack.IndexOf(existing) + 1).Reverse().ToList())
                        Remove(above, false, false);
                    if (flags.HasFlag(ActivityFlags.SingleTop))
                    {
                        BringBack(existing, intent);
                        Log("brought back " + existing);
                        return;
                    }
                    Remove(existing, false, false);
                    top = stack.LastOrDefault();
                }
            }
            else if (flags.HasFlag(ActivityFlags.SingleTop) && top != null && top.GetType() == intent.Component)
            {
                BringBack(top, intent);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.NoHistory = intent.Component.GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;
            if (requestCode >= 0)
            {
                activity.Caller = caller;
                activity.RequestCode = requestCode;
            }
            if (top != null && life.GetValueOrDefault(top) > 2)
                Move(top, 2);
            stack.Add(activity);
            Log("started " + activity);
            Move(activity, 1);
            if (!activity.IsFinishing && stack.LastOrDefault() == activity)
                Move(activity, 3);
            if (top != null && stack.Contains(top))
            {
                Move(top, 1);
                if (top.NoHistory)
                {
                    top.IsFinishing = true;
                    Remove(top, false, false);
                }
            }
        }

        internal void Finish(Activity activity) => Ui.Post(() => Remove(activity, true));

        internal void FinishAffinity(Activity activity)
        {
            foreach (var a in stack.Take(stack.IndexOf(activity) + 1))
                a.IsFinishing = true;
            Ui.Post(() =>
            {
                foreach (var a in stack.Take(stack.IndexOf(activity) + 1).Reverse().ToList())
                    Remove(a, false, false);
                if (stack.Count > 0)
                    Move(stack.Last(), 3);
            });
        }

        void Remove(Activity activity, bool deliverResult, bool resumeNext = true)
        {
            if (!stack.Contains(activity))
                return;
            activity.IsFinishing = true;
            var wasTop = stack.LastOrDefault() == activity && resumeNext;
            Move(activity, Math.Min(2, life.GetValueOrDefault(activity)));
            stack.Remove(activity);
            foreach (var d in dialogs.Where(d => d.Context == activity).ToList())
                d.Dismiss();
            Log("finished " + activity);
            var caller = deliverResult && activity.Caller != null && stack.Contains(activity.Caller) ? activity.Caller : null;
            var next = stack.LastOrDefault();
            if (wasTop && next != null)
                Move(next, 2);
            caller?.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            if (wasTop && next != null)
                Move(next, 3);
            Move(activity, 0);
            if (stack.Count == 0)
                Log("the app has no activity left");
        }

        internal void ShowDialog(Dialog dialog)
        {
            dialogs.Add(dialog);
            var alert = dialog as AlertDialog;
            var text = string.Join(" | ", new[] { dialog.Title, alert?.MessageText }.Where(t => !string.IsNullOrEmpty(t)).Select(Escape));
            var buttons = alert == null ? "" : Buttons(alert);
            Log(("dialog" + (text.Length > 0 ? ": " + text : "") + " " + buttons).TrimEnd());
        }

        internal void DismissDialog(Dialog dialog) => dialogs.Remove(dialog);

        #endregion
    }
}
