// Stand-in for the Android phone (the host part, reusable by tests): it stores the saved
// properties, launches the head's [Activity(MainLauncher = true)] activity on its own UI thread,
// shows the top page as text, and performs the screen commands (tap, type, toggle, scroll, back,
// wait, dialog answers). Everything that touches the app runs on the UI loop thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using Switch = Xamarin.Forms.Switch;

namespace TextDevice
{
    /// <summary>A command the screen cannot do (unknown command, no such number, wrong kind of element).</summary>
    public class DeviceCommandException : Exception
    {
        public DeviceCommandException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// One started app. Only one may run at a time: Xamarin.Forms' state is process-wide.
    /// Call its members from any thread but the UI thread; they run their work on it.
    /// </summary>
    public sealed class DeviceHost : IDisposable
    {
        static readonly TimeSpan DefaultSettle = TimeSpan.FromSeconds(10);
        readonly TextWriter output;
        readonly List<string> toasts = new List<string>();
        readonly List<Intent> startedActivities = new List<Intent>();
        List<(Element Element, ListView List, int Group, int Index)> targets;
        Thread uiThread;
        Looper looper;
        int busy;
        bool stopped;

        DeviceHost(TextWriter output)
        {
            this.output = output;
        }

        public Activity Activity { get; private set; }
        public IReadOnlyList<string> Toasts { get { lock (toasts) return toasts.ToList(); } }
        public IReadOnlyList<Intent> StartedActivities { get { lock (startedActivities) return startedActivities.ToList(); } }
        /// <summary>True once the app was closed (back at the root page) or the device stopped.</summary>
        public bool IsFinished => stopped || Activity.IsFinishing;
        public Page TopPage => Invoke(() => TopPageOf(Application.Current));
        public AlertDialog Dialog => Invoke(() => AlertDialog.Current);

        /// <summary>
        /// Starts the app: sets the properties file (default: the platform's, under the temp folder),
        /// stores apiUrl as the saved property "apiServer" when given, launches the MainLauncher
        /// activity found beside the device, and waits for the first screen to settle.
        /// </summary>
        public static DeviceHost Start(string apiUrl = null, string propertiesFile = null, TextWriter output = null)
        {
            if (propertiesFile != null)
                Deserializer.FilePath = propertiesFile;
            if (apiUrl != null)
                SaveProperty(null, "apiServer", apiUrl);
            var activityType = FindMainLauncher();
            var host = new DeviceHost(output);
            host.Subscribe();
            Exception failure = null;
            using (var ready = new ManualResetEventSlim())
            {
                host.uiThread = new Thread(() =>
                {
                    try
                    {
                        host.looper = Looper.PrepareMainLooper();
                        host.Activity = (Activity)Activator.CreateInstance(activityType);
                        // The activity is made with its parameterless constructor and is only
                        // created and started here, while Android's lifecycle also resumes an
                        // activity (onResume) after onStart before the user can work with it, a
                        // step this host never runs.
                        host.Activity.PerformCreate(null);
                        host.Activity.PerformStart();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    finally
                    {
                        ready.Set();
                    }
                    if (failure == null)
                        Looper.Loop();
                }) { IsBackground = true, Name = "UI thread" };
                host.uiThread.Start();
                ready.Wait();
            }
            if (failure != null)
            {
                host.Unsubscribe();
                throw new InvalidOperationException("The app did not start: " + failure.Message, failure);
            }
            host.Settle();
            return host;
        }

        /// <summary>
        /// Writes one saved property (null removes it) to the properties file (null: the current
        /// one) and makes that file current. Use it before Start: a running app saves its own copy.
        /// </summary>
        public static void SaveProperty(string propertiesFile, string key, object value)
        {
            if (propertiesFile != null)
                Deserializer.FilePath = propertiesFile;
            var store = new Deserializer();
            var properties = store.DeserializePropertiesAsync().Result;
            if (value == null)
                properties.Remove(key);
            else
                properties[key] = value;
            store.SerializePropertiesAsync(properties).Wait();
        }

        static Type FindMainLauncher()
        {
            var platform = typeof(Activity).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try
                {
                    var assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (!assembly.GetReferencedAssemblies().Any(r => r.Name == platform))
                        continue;
                    types = assembly.GetTypes();
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is FileNotFoundException || e is ReflectionTypeLoadException)
                {
                    continue;
                }
                var launcher = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher != null)
                    return launcher;
            }
            throw new InvalidOperationException("No [Activity(MainLauncher = true)] in the assemblies beside the device.");
        }

        void Subscribe()
        {
            Toast.Shown += OnToast;
            Context.ActivityStarting += OnActivityStarting;
            AlertDialog.Shown += OnDialog;
            Looper.UnhandledException += OnCrash;
        }

        void Unsubscribe()
        {
            Toast.Shown -= OnToast;
            Context.ActivityStarting -= OnActivityStarting;
            AlertDialog.Shown -= OnDialog;
            Looper.UnhandledException -= OnCrash;
        }

        void OnToast(Toast toast)
        {
            lock (toasts)
                toasts.Add(toast.Text);
            output?.WriteLine("(toast) " + toast.Text);
        }

        void OnActivityStarting(Intent intent)
        {
            lock (startedActivities)
                startedActivities.Add(intent);
            output?.WriteLine("(opens " + intent + ")");
        }

        void OnDialog(AlertDialog dialog)
        {
            if (Volatile.Read(ref busy) == 0)
                output?.WriteLine("(a dialog opened: " + dialog.Title + "; press Enter to see it)");
        }

        void OnCrash(Exception e)
        {
            output?.WriteLine("(crash on the UI thread) " + e);
        }

        public T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == uiThread)
                return func();
            T result = default(T);
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                looper.Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                if (!done.Wait(TimeSpan.FromSeconds(60)))
                    throw new TimeoutException("The UI thread did not answer within 60 s.");
            }
            failure?.Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        /// <summary>
        /// Lets the app finish what the last command started: returns once no posted work ran for
        /// 250 ms and no async void call is pending, or a dialog is shown, or after max (default 10 s).
        /// </summary>
        public void Settle(TimeSpan? max = null)
        {
            if (Thread.CurrentThread == uiThread)
                throw new InvalidOperationException("Settle cannot wait on the UI thread.");
            var deadline = DateTime.UtcNow + (max ?? DefaultSettle);
            Thread.Sleep(20);
            while (DateTime.UtcNow < deadline && !stopped)
            {
                if (AlertDialog.Current != null)
                    return;
                if (looper.PendingOperations == 0 && !looper.HasPostsDue && DateTime.UtcNow - looper.LastPostRun > TimeSpan.FromMilliseconds(250))
                    return;
                Thread.Sleep(20);
            }
        }

        /// <summary>Polls the screen until it contains the text; false after the timeout.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Screen().Contains(text))
                    return true;
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(100);
            }
        }

        /// <summary>The element numbered N on the last screen.</summary>
        public Element Target(int number)
        {
            if (targets == null)
                Screen();
            if (number < 1 || number > targets.Count)
                throw new DeviceCommandException("There is no element " + number + " on the screen.");
            return targets[number - 1].Element;
        }

        /// <summary>Performs one command (see the README) and returns the screen after it settles.</summary>
        public string Do(string command)
        {
            Interlocked.Increment(ref busy);
            try
            {
                command = (command ?? "").Trim();
                var words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                var verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
                var dialog = Dialog;
                if (verb == "quit")
                {
                    Stop();
                    return "";
                }
                if (verb == "wait")
                {
                    if (words.Length < 2 || !double.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                        throw new DeviceCommandException("wait S: S seconds");
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                }
                else if (dialog != null && (verb != "" || dialog.HasInput))
                    Invoke(() => Answer(dialog, command));
                else if (verb == "tap")
                    Invoke(() => Tap(Number(words, 2)));
                else if (verb == "type")
                    Invoke(() => TypeText(Number(words, 2), words.Length > 2 ? words[2] : ""));
                else if (verb == "toggle")
                    Invoke(() => Toggle(Number(words, 2)));
                else if (verb == "back")
                    Invoke(() => Activity.OnBackPressed());
                else if (verb == "scroll")
                    Invoke(ScrollToEnd);
                else if (verb != "")
                    throw new DeviceCommandException("Unknown command '" + verb + "': tap N, type N text, toggle N, scroll, back, wait S, quit.");
                Settle();
                return IsFinished ? "(the app was closed)" : Screen();
            }
            finally
            {
                Interlocked.Decrement(ref busy);
            }
        }

        int Number(string[] words, int count)
        {
            if (words.Length < count || !int.TryParse(words[1], out var number))
                throw new DeviceCommandException(words[0] + " needs the number of an element.");
            if (targets == null)
                Screen();
            if (number < 1 || number > targets.Count)
                throw new DeviceCommandException("There is no element " + number + " on the screen.");
            return number;
        }

        static void Answer(AlertDialog dialog, string answer)
        {
            if (answer.Equals("back", StringComparison.OrdinalIgnoreCase))
            {
                dialog.Cancel();
                return;
            }
            if (dialog.HasInput)
            {
                dialog.Answer(answer);
                return;
            }
            var number = answer.StartsWith("tap ", StringComparison.OrdinalIgnoreCase) ? answer.Substring(4).Trim() : answer;
            var button = int.TryParse(number, out var n) && n >= 1 && n <= dialog.Buttons.Count
                ? dialog.Buttons[n - 1]
                : dialog.Buttons.FirstOrDefault(b => b.Equals(answer, StringComparison.OrdinalIgnoreCase));
            if (button == null)
                throw new DeviceCommandException("Answer the dialog with one of: " + string.Join(" | ", dialog.Buttons) + " (or back).");
            dialog.Answer(button);
        }

        void Tap(int number)
        {
            var (element, list, group, index) = targets[number - 1];
            // A disabled element makes the command fail with an error here, while a tap on a
            // disabled control on a phone simply does nothing.
            if (element is VisualElement visual && !visual.IsEnabled)
                throw new DeviceCommandException("Element " + number + " is disabled.");
            switch (element)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case Cell cell:
                    if (list.IsGroupingEnabled)
                        list.NotifyRowTapped(group, index, cell);
                    else
                        list.NotifyRowTapped(index, cell);
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case View view when Tappable(view):
                    // Every tap recognizer on the view fires once, whatever its required number of
                    // taps, whereas on a phone a recognizer that needs two taps only fires on a
                    // double tap.
                    foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        gesture.SendTapped(view);
                    break;
                default:
                    throw new DeviceCommandException("Element " + number + " is not tappable; use type N text for text fields.");
            }
        }

        void TypeText(int number, string text)
        {
            var element = targets[number - 1].Element;
            if (element is InputView input && (!input.IsEnabled || input.IsReadOnly))
                throw new DeviceCommandException("Element " + number + " does not take text now.");
            switch (element)
            {
                case Entry entry:
                    // The given text replaces the whole content of the field, and Completed is
                    // raised at once, so each type command also submits the field; on a phone the
                    // keys edit the text at the cursor, and Completed follows only the return key.
                    entry.Text = text;
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.Text = text;
                    editor.SendCompleted();
                    break;
                case SearchBar search:
                    search.Text = text;
                    search.OnSearchButtonPressed();
                    break;
                default:
                    throw new DeviceCommandException("Element " + number + " is no text field.");
            }
        }

        /// <summary>Scrolls every list on the screen to its end: its last row appears, as on a phone (lists load more then).</summary>
        void ScrollToEnd()
        {
            Screen();
            foreach (var list in targets.Select(t => t.List).Where(l => l != null).Distinct().ToList())
                list.SendCellAppearing((Cell)targets.Last(t => t.List == list).Element);
        }

        void Toggle(int number)
        {
            if (!(targets[number - 1].Element is Switch toggle))
                throw new DeviceCommandException("Element " + number + " is no switch.");
            if (!toggle.IsEnabled)
                throw new DeviceCommandException("Element " + number + " is disabled.");
            toggle.IsToggled = !toggle.IsToggled;
        }

        /// <summary>Stops the app as the phone would when it leaves it (Sleep saves the properties), destroys the activity, and ends the UI loop.</summary>
        public void Stop()
        {
            if (stopped)
                return;
            try
            {
                // Only stop and destroy run here, while on Android an activity is paused (onPause)
                // before it is stopped.
                Invoke(() => Activity.PerformStop());
                Settle(TimeSpan.FromSeconds(2));
                Invoke(() => Activity.PerformDestroy());
            }
            finally
            {
                stopped = true;
                looper.Quit();
                uiThread.Join(TimeSpan.FromSeconds(5));
                Unsubscribe();
                // The app's process ends with it: a later Start must not find the old App still
                // subscribed (it would answer every page request too, on the new app's pages).
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
        }

        public void Dispose() => Stop();

        // The text screen: the top page's title, then every visible element in tree order; the
        // ones a command can act on get a number. Then the dialog, if one is shown.
        public string Screen() => Invoke(() =>
        {
            // Every visible element is written out, including list rows that a phone could only
            // show after scrolling, so the text can hold more than one physical screen.
            var text = new StringBuilder();
            var numbered = new List<(Element, ListView, int, int)>();
            var page = TopPageOf(Application.Current);
            if (page == null)
                return "(no page)";
            var modal = Application.Current.NavigationProxy.ModalStack.Count > 0;
            text.AppendLine("=== " + (string.IsNullOrWhiteSpace(page.Title) ? page.GetType().Name : page.Title) + (modal ? " (modal)" : "") + " ===");
            foreach (var item in page.ToolbarItems)
                Line(text, numbered, (item, null, 0, 0), "(menu) " + item.Text + (item.IsEnabled ? "" : " (disabled)"));
            Walk(page, text, numbered);
            var dialog = AlertDialog.Current;
            if (dialog != null)
            {
                text.AppendLine("--- " + (dialog.HasInput ? "question" : "dialog") + ": " + dialog.Title + " ---");
                if (!string.IsNullOrWhiteSpace(dialog.Message))
                    text.AppendLine(dialog.Message);
                text.AppendLine(dialog.HasInput
                    ? "(type the answer; back cancels)"
                    : "answer: " + string.Join("  ", dialog.Buttons.Select((b, i) => "[" + (i + 1) + "] " + b)));
            }
            targets = numbered;
            return text.ToString().TrimEnd('\n', '\r');
        });

        static Page TopPageOf(Application application)
        {
            if (application == null)
                return null;
            var page = application.NavigationProxy.ModalStack.LastOrDefault() ?? application.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        static void Line(StringBuilder text, List<(Element, ListView, int, int)> numbered, (Element, ListView, int, int) target, string line)
        {
            numbered.Add(target);
            text.AppendLine("[" + numbered.Count + "] " + line);
        }

        static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

        static void Walk(Element element, StringBuilder text, List<(Element, ListView, int, int)> numbered)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    var words = LabelText(label);
                    if (Tappable(label))
                        Line(text, numbered, (label, null, 0, 0), "(tap) " + words + Disabled(label));
                    else if (!string.IsNullOrWhiteSpace(words))
                        text.AppendLine(words);
                    return;
                case Button button:
                    Line(text, numbered, (button, null, 0, 0), "[ " + button.Text + " ]" + Disabled(button));
                    return;
                case Entry entry:
                    Line(text, numbered, (entry, null, 0, 0), "entry" + (string.IsNullOrEmpty(entry.Placeholder) ? "" : " (" + entry.Placeholder + ")") + ": "
                        + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + Disabled(entry));
                    return;
                case Editor editor:
                    Line(text, numbered, (editor, null, 0, 0), "editor" + (string.IsNullOrEmpty(editor.Placeholder) ? "" : " (" + editor.Placeholder + ")") + ": " + editor.Text + Disabled(editor));
                    return;
                case SearchBar search:
                    Line(text, numbered, (search, null, 0, 0), "search" + (string.IsNullOrEmpty(search.Placeholder) ? "" : " (" + search.Placeholder + ")") + ": " + search.Text + Disabled(search));
                    return;
                case Switch toggle:
                    Line(text, numbered, (toggle, null, 0, 0), "switch: " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle));
                    return;
                case Image image:
                    if (Tappable(image))
                        Line(text, numbered, (image, null, 0, 0), "(image)" + Disabled(image));
                    return;
                case ListView list:
                    WalkList(list, text, numbered);
                    return;
                case View view when Tappable(view):
                    Line(text, numbered, (view, null, 0, 0), "(tap) " + string.Join(" | ", Texts(view)) + Disabled(view));
                    return;
            }
            // A view whose native control describes itself (the ad banner) shows as one line.
            if (element is View shown && Platform.GetRenderer(shown)?.View is Android.Views.View native && native != Platform.GetRenderer(shown)
                && native.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                text.AppendLine("[" + native + "]");
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, text, numbered);
        }

        static void WalkList(ListView list, StringBuilder text, List<(Element, ListView, int, int)> numbered)
        {
            if (list.HeaderElement != null)
                Walk(list.HeaderElement, text, numbered);
            var rows = 0;
            if (list.IsGroupingEnabled)
            {
                var groups = (ITemplatedItemsList<Cell>)list.TemplatedItems;
                for (int g = 0; g < list.TemplatedItems.Count; g++)
                {
                    var group = groups.GetGroup(g);
                    var header = CellText(group.HeaderContent);
                    if (!string.IsNullOrWhiteSpace(header))
                        text.AppendLine("-- " + header + " --");
                    var cells = group.ToList();
                    for (int i = 0; i < cells.Count; i++, rows++)
                        Line(text, numbered, (cells[i], list, g, i), "(row) " + CellText(cells[i]));
                }
            }
            else
            {
                var cells = list.TemplatedItems.ToList();
                for (int i = 0; i < cells.Count; i++, rows++)
                    Line(text, numbered, (cells[i], list, 0, i), "(row) " + CellText(cells[i]));
            }
            if (rows == 0)
                text.AppendLine("(no rows)");
            if (list.FooterElement != null)
                Walk(list.FooterElement, text, numbered);
        }

        static string LabelText(Label label) =>
            (label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text)?.Trim();

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case null:
                    return null;
                case TextCell textCell:
                    return string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrWhiteSpace(t)));
                case SwitchCell switchCell:
                    return switchCell.Text + ": " + (switchCell.On ? "on" : "off");
                case EntryCell entryCell:
                    return entryCell.Label + ": " + entryCell.Text;
                case ViewCell viewCell:
                    return string.Join(" | ", Texts(viewCell.View));
                default:
                    return cell.GetType().Name;
            }
        }

        /// <summary>The visible texts inside an element, in tree order.</summary>
        static IEnumerable<string> Texts(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
                yield break;
            var own = element is Label label ? LabelText(label) : element is Button button ? "[ " + button.Text + " ]" : element is Entry entry ? entry.Text : null;
            if (!string.IsNullOrWhiteSpace(own))
                yield return own;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var text in Texts(child))
                    yield return text;
        }
    }
}
