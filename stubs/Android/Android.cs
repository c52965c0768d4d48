// Stand-in for Mono.Android (the Android.* namespaces) and Java.Lang: only the types and members
// that the Android head (002_DalleVikDroid) and its start use. Nothing is drawn; the main thread's
// Looper runs the app's work, and what Android would show outside the app's pages (a toast, a
// dialog, another app's activity) is handed to the device stand-in (stubs/Device) through the
// static events below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Java.Lang
{
    public class Object
    {
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }
}

// Namespaces the head's files name in using directives; one real type each, so the directives resolve.
namespace Android.Runtime { public sealed class PreserveAttribute : Attribute { } }
namespace Android.Text { public enum InputTypes { ClassText = 1 } }
namespace Android.Text.Method { public class PasswordTransformationMethod { } }
namespace Android.Views.InputMethods { public enum ImeAction { Done = 6 } }
namespace Android.Content.PM { public enum ConfigChanges { Orientation = 128 } }

namespace Android.OS
{
    /// <summary>Saved instance state. The device never restores an activity, so none is ever passed.</summary>
    public class Bundle
    {
    }

    /// <summary>
    /// The main thread's message loop (Looper and Handler in one): work and timers posted from any
    /// thread run one at a time, in due order, on the thread that prepared it. It is also that
    /// thread's SynchronizationContext, so awaits on the main thread come back to it.
    /// </summary>
    public sealed class Looper
    {
        [ThreadStatic] static Looper mine;
        readonly object gate = new object();
        readonly List<(DateTime Due, long Seq, Action Action, bool IsPost)> queue = new List<(DateTime, long, Action, bool)>();
        long seq;
        bool quitting;
        bool inTimer;
        int operations;

        Looper()
        {
            Thread = Thread.CurrentThread;
        }

        public static Looper MainLooper { get; private set; }
        public Thread Thread { get; }
        /// <summary>When posted work (not a timer) last ran, and how many async void calls are still going: the device waits for both to settle.</summary>
        public DateTime LastPostRun { get; private set; } = DateTime.UtcNow;
        public int PendingOperations => Volatile.Read(ref operations);
        public bool HasPostsDue { get { lock (gate) return queue.Any(i => i.IsPost); } }

        /// <summary>An exception that escaped work on the loop; Android would end the app, the stand-in reports it and goes on.</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>Makes the calling thread the main thread (once per thread).</summary>
        public static Looper PrepareMainLooper()
        {
            if (mine == null)
            {
                mine = new Looper();
                SynchronizationContext.SetSynchronizationContext(new LooperContext(mine));
            }
            MainLooper = mine;
            return mine;
        }

        public void Post(Action action) => Enqueue(action, TimeSpan.Zero);

        /// <summary>Runs the action after the delay; a zero delay means the next turn of the loop, never inline.</summary>
        public void PostDelayed(Action action, TimeSpan delay) => Enqueue(action, delay);

        void Enqueue(Action action, TimeSpan delay)
        {
            lock (gate)
            {
                // Work a timer tick posts (a countdown's redraw) is the timer's too: it keeps no one waiting.
                queue.Add((DateTime.UtcNow + (delay > TimeSpan.Zero ? delay : TimeSpan.Zero), seq++, action, delay <= TimeSpan.Zero && !(inTimer && Thread.CurrentThread == this.Thread)));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the calling thread's loop until Quit.</summary>
        public static void Loop()
        {
            var looper = mine ?? throw new InvalidOperationException("No Looper on this thread; call PrepareMainLooper first.");
            while (true)
            {
                (DateTime Due, long Seq, Action Action, bool IsPost) next;
                lock (looper.gate)
                {
                    while (true)
                    {
                        if (looper.quitting)
                            return;
                        var now = DateTime.UtcNow;
                        next = looper.queue.Where(i => i.Due <= now).OrderBy(i => i.Due).ThenBy(i => i.Seq).FirstOrDefault();
                        if (next.Action != null)
                            break;
                        var wait = looper.queue.Count == 0 ? TimeSpan.FromSeconds(1) : looper.queue.Min(i => i.Due) - now;
                        Monitor.Wait(looper.gate, wait < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromMilliseconds(1) : wait);
                    }
                    looper.queue.Remove(next);
                }
                try
                {
                    looper.inTimer = !next.IsPost;
                    next.Action();
                }
                catch (Exception e)
                {
                    if (UnhandledException != null)
                        UnhandledException(e);
                    else
                        Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                }
                looper.inTimer = false;
                if (next.IsPost)
                    looper.LastPostRun = DateTime.UtcNow;
            }
        }

        public void Quit()
        {
            lock (gate)
            {
                quitting = true;
                Monitor.PulseAll(gate);
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperContext(Looper looper) => this.looper = looper;

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == looper.Thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    looper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }

            public override void OperationStarted() => Interlocked.Increment(ref looper.operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref looper.operations);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets: the files of the head's Assets/ folder, copied next to the running binaries.</summary>
    public class AssetManager
    {
        public static string Root { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(Root, fileName);
            if (!File.Exists(path))
                throw new FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public override string ToString() => text;
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public virtual AssetManager Assets { get; } = new AssetManager();

        /// <summary>Raised for every activity started: the device shows it as one line (there are no other apps to open).</summary>
        public static event Action<Intent> ActivityStarting;

        public virtual void StartActivity(Intent intent)
        {
            if (ActivityStarting != null)
                ActivityStarting(intent);
            else
                Console.WriteLine("(starts " + intent + ")");
            intent.Started?.Invoke();
        }
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraHtmlText = "android.intent.extra.HTML_TEXT";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Type { get; private set; }
        public IDictionary<string, string> Extras { get; } = new Dictionary<string, string>();
        /// <summary>What the stand-in of the started activity does (sign-in pages only).</summary>
        internal Action Started { get; set; }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            Extras[name] = string.Join(",", value);
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public override string ToString() =>
            Action + (Data != null ? " " + Data : "") + (Type != null ? " type=" + Type : "") + string.Concat(Extras.Select(e => " " + e.Key + "=\"" + e.Value + "\""));
    }

    public class BroadcastReceiver : Java.Lang.Object
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Permission { get; set; }
    }
}

namespace Android.App
{
    /// <summary>An activity; the device drives its lifecycle through the Perform methods, as Android would.</summary>
    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        /// <summary>The hardware back button; unhandled, it closes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        public void Finish() => IsFinishing = true;

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        public void PerformStart() => OnStart();
        public void PerformStop() => OnStop();
        public void PerformDestroy() => OnDestroy();
    }

    public class Service : Context
    {
    }

    /// <summary>
    /// A dialog on the screen: the platform shows alerts, action sheets and questions with it. The
    /// device prints the top one and answers it with a button's text (or any text when HasInput);
    /// a null answer is the back button.
    /// </summary>
    public class AlertDialog
    {
        static readonly List<AlertDialog> showing = new List<AlertDialog>();
        readonly Action<string> answered;

        public AlertDialog(string title, string message, IEnumerable<string> buttons, bool hasInput, Action<string> answered)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToList();
            HasInput = hasInput;
            this.answered = answered;
        }

        public static AlertDialog Current { get { lock (showing) return showing.LastOrDefault(); } }
        public static event Action<AlertDialog> Shown;

        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public bool HasInput { get; }

        public void Show()
        {
            lock (showing)
                showing.Add(this);
            Shown?.Invoke(this);
        }

        public void Answer(string answer)
        {
            lock (showing)
                if (!showing.Remove(this))
                    return;
            answered(answer);
        }

        public void Cancel() => Answer(null);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PermissionAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class PorterDuff
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }

    public class Typeface
    {
        Typeface(string assetPath)
        {
            AssetPath = assetPath;
        }

        /// <summary>The asset file the typeface was made from.</summary>
        public string AssetPath { get; }

        /// <summary>Reads a TrueType/OpenType font from the assets; fails as Android does when the file is missing or no font.</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            var header = new byte[4];
            try
            {
                using (var stream = mgr.Open(path))
                    if (stream.Read(header, 0, 4) < 4)
                        throw new Java.Lang.RuntimeException("native typeface cannot be made");
            }
            catch (FileNotFoundException)
            {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            var tag = System.Text.Encoding.ASCII.GetString(header);
            if (!(header[0] == 0 && header[1] == 1 && header[2] == 0 && header[3] == 0) && tag != "OTTO" && tag != "true")
                throw new Java.Lang.RuntimeException("native typeface cannot be made");
            return new Typeface(path);
        }

        public override string ToString() => "typeface " + AssetPath;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public Color? ColorFilter { get; private set; }
        public PorterDuff.Mode ColorFilterMode { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            ColorFilter = color;
            ColorFilterMode = mode;
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Drawable Background { get; set; }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public Typeface Typeface { get; set; }
        public float TextSize { get; set; } = 14;
        public Color? HintTextColor { get; private set; }

        public void SetHintTextColor(Color color) => HintTextColor = color;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Background = new Drawable();
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short,
        Long
    }

    /// <summary>A toast; the device prints each one shown as one line.</summary>
    public class Toast
    {
        Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }
        public ToastLength Duration { get; }

        public static event Action<Toast> Shown;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show()
        {
            if (Shown != null)
                Shown(this);
            else
                Console.WriteLine("(toast) " + Text);
        }
    }
}
