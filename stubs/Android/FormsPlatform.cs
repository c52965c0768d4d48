// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Forms and
// Xamarin.Forms.Platform.Android): Forms.Init, FormsApplicationActivity, the platform services (the
// UI loop, timers, sizes, animations' ticker), the saved properties, alerts and action sheets, page
// appearing/disappearing, the modal stack, and renderers created through the Registrar for every
// element shown, so the head's renderers run as on a phone. Nothing is drawn: the device
// (stubs/Device) reads the Forms elements and prints them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Media.Plugin;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using Application = Xamarin.Forms.Application;
using Button = Xamarin.Forms.Button;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(Page), typeof(PageRenderer))]
[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]
[assembly: ExportRenderer(typeof(Button), typeof(ButtonRenderer))]
[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        /// <summary>The calling thread becomes the UI thread (its Looper must then be run).</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Looper.PrepareMainLooper();
            // The Registrar scans loaded assemblies only: load everything the head references first.
            LoadReferences(activity.GetType().Assembly, new HashSet<string>());
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is fixed to Phone in this stub, unlike Xamarin.Forms on Android, which
            // gives Tablet when the smallest screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            // The real Media plug-in creates its platform half itself; here the platform's start sets it.
            if (CrossMedia.Current == null)
                CrossMedia.Current = new MediaImplementation();
            IsInitialized = true;
        }

        static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (!seen.Add(name.Name) || name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name == "netstandard" || name.Name == "mscorlib")
                    continue;
                try
                {
                    LoadReferences(Assembly.Load(name), seen);
                }
                catch (FileNotFoundException)
                {
                }
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        /// <param name="handler">the element type</param>
        /// <param name="target">its renderer type</param>
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public class FormsApplicationActivity : Activity
    {
        Application application;
        Platform platform;
        bool started;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            platform = new Platform(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null)
                return;
            if (started)
                application.SendResume();
            else
                application.SendStart();
            started = true;
        }

        /// <summary>The app goes to the background: Sleep, which also saves the properties.</summary>
        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            platform?.Dispose();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            if (platform == null || !platform.SendBackButtonPressed())
                base.OnBackPressed();
        }
    }

    /// <summary>
    /// Shows the application: the main page, the modal stack (it is the Application's
    /// NavigationProxy.Inner), pages' appearing and disappearing, alerts and action sheets as
    /// dialogs, and a renderer for every element shown.
    /// </summary>
    public class Platform : INavigation, IDisposable
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null,
            propertyChanged: (bindable, oldValue, newValue) => ((VisualElement)bindable).IsPlatformEnabled = newValue != null);

        readonly Context context;
        readonly List<Page> modals = new List<Page>();
        readonly HashSet<ListView> hookedLists = new HashSet<ListView>();
        readonly Application application;
        Page root;
        Page navShown;
        int realizePending;

        internal Platform(Context context, Application application)
        {
            this.context = context;
            this.application = application;
            application.NavigationProxy.Inner = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", OnActionSheet);
            application.DescendantAdded += OnDescendantAdded;
            application.PropertyChanged += OnApplicationPropertyChanged;
            SetPage(application.MainPage);
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet");
            application.DescendantAdded -= OnDescendantAdded;
            application.PropertyChanged -= OnApplicationPropertyChanged;
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        Page Top => modals.LastOrDefault() ?? root;

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != root)
                SetPage(application.MainPage);
        }

        void SetPage(Page page)
        {
            if (modals.Count == 0)
                root?.SendDisappearing();
            if (root is NavigationPage oldNavigation)
            {
                oldNavigation.PushRequested -= OnPushRequested;
                oldNavigation.PopRequested -= OnPopRequested;
                oldNavigation.PopToRootRequested -= OnPopToRootRequested;
            }
            root = page;
            if (page == null)
                return;
            if (page is NavigationPage navigation)
            {
                navigation.PushRequested += OnPushRequested;
                navigation.PopRequested += OnPopRequested;
                navigation.PopToRootRequested += OnPopToRootRequested;
                navShown = navigation.CurrentPage;
            }
            Realize(page);
            if (modals.Count == 0)
                page.SendAppearing();
        }

        // The navigation page's own requests: the page shown in it changes. Appearing events only
        // while no modal page covers it; the modal's pop makes its current page appear.
        // A pushed page appears on a later turn of the loop, as on a phone: after the work already
        // posted (such as the timers its views started while it was built).
        void OnPushRequested(object sender, NavigationRequestedEventArgs e) =>
            Looper.MainLooper.Post(() => { if (((NavigationPage)sender).CurrentPage == e.Page) ShowInNavigation(e.Page); });

        void OnPopRequested(object sender, NavigationRequestedEventArgs e) =>
            ShowInNavigation(((NavigationPage)sender).Pages.Where(p => p != e.Page).LastOrDefault());

        void OnPopToRootRequested(object sender, NavigationRequestedEventArgs e) => ShowInNavigation(((NavigationPage)sender).RootPage);

        void ShowInNavigation(Page page)
        {
            if (page == null || page == navShown)
                return;
            Realize(page);
            if (modals.Count == 0)
            {
                navShown?.SendDisappearing();
                page.SendAppearing();
            }
            navShown = page;
        }

        internal bool SendBackButtonPressed() => Top != null && Top.SendBackButtonPressed();

        void OnAlert(Page sender, AlertArguments arguments)
        {
            new AlertDialog(arguments.Title, arguments.Message, new[] { arguments.Accept, arguments.Cancel }, false,
                answer => arguments.SetResult(answer != null && answer == arguments.Accept)).Show();
        }

        void OnActionSheet(Page sender, ActionSheetArguments arguments)
        {
            var buttons = new[] { arguments.Destruction }.Concat(arguments.Buttons ?? new string[0]).Concat(new[] { arguments.Cancel });
            new AlertDialog(arguments.Title, null, buttons, false, arguments.SetResult).Show();
        }

        // Renderers: one per visual element, through the Registrar, as the real platform makes them.
        void OnDescendantAdded(object sender, ElementEventArgs e) => ScheduleRealize();

        void ScheduleRealize()
        {
            if (Interlocked.Exchange(ref realizePending, 1) == 1)
                return;
            Looper.MainLooper.Post(() =>
            {
                realizePending = 0;
                if (root != null)
                    Realize(root);
                foreach (var modal in modals.ToList())
                    Realize(modal);
            });
        }

        void Realize(Element element)
        {
            if (element is VisualElement visual && GetRenderer(visual) == null)
            {
                var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual, context) ?? new DefaultRenderer(context);
                SetRenderer(visual, renderer);
                renderer.SetElement(visual);
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Realize(child);
            if (element is ListView list)
            {
                // List rows exist only through TemplatedItems (template applied, binding context set).
                if (hookedLists.Add(list))
                    list.TemplatedItems.CollectionChanged += (s, e) => ScheduleRealize();
                foreach (var cell in list.TemplatedItems.ToList())
                    Realize(cell);
                if (list.IsGroupingEnabled)
                    for (int g = 0; g < list.TemplatedItems.Count; g++)
                        foreach (var cell in ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(g).ToList())
                            Realize(cell);
            }
        }

        // The modal stack; pushes inside the app go through its NavigationPage.
        public IReadOnlyList<Page> ModalStack => modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            Top?.SendDisappearing();
            modals.Add(page);
            page.DescendantAdded += OnDescendantAdded;
            Realize(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var modal = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            modal.DescendantAdded -= OnDescendantAdded;
            modal.SendDisappearing();
            Top?.SendAppearing();
            return Task.FromResult(modal);
        }

        public void InsertPageBefore(Page page, Page before) => throw NotGlobal();
        public Task<Page> PopAsync() => throw NotGlobal();
        public Task<Page> PopAsync(bool animated) => throw NotGlobal();
        public Task PopToRootAsync() => throw NotGlobal();
        public Task PopToRootAsync(bool animated) => throw NotGlobal();
        public Task PushAsync(Page page) => throw NotGlobal();
        public Task PushAsync(Page page, bool animated) => throw NotGlobal();
        public void RemovePage(Page page) => throw NotGlobal();

        static Exception NotGlobal() => new InvalidOperationException("Page navigation is not supported globally on Android, please use a NavigationPage.");
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        /// <summary>The Android view that shows the element (the native control where there is one).</summary>
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AView, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        protected VisualElementRenderer() : base(Xamarin.Forms.Forms.Context)
        {
        }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public virtual AView View => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        protected ViewRenderer()
        {
        }

        public TNativeView Control { get; private set; }
        public override AView View => (AView)Control ?? this;

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }

        public PageRenderer()
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        public LabelRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // The TextView gets none of the Label's text, colour or font here, unlike
            // Xamarin.Forms, whose renderer keeps them in step with the element. The button and
            // entry renderers below are bare in the same way.
            if (e.NewElement != null && Control == null)
                SetNativeControl(new TextView(Context));
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        public ButtonRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new AButton(Context));
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        public EntryRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control == null)
                SetNativeControl(new EditText(Context));
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            self.IsDefault ? new AColor(0, 0, 0, 255) : new AColor((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
    }

    /// <summary>
    /// Application.Properties, kept between runs in one file (DataContract XML, as the real
    /// platform's store). Synchronous: the Properties getter blocks on it.
    /// </summary>
    public class Deserializer : IDeserializer
    {
        static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        /// <summary>
        /// The properties are kept in a file under the system's temp folder, and FilePath can move
        /// it. Xamarin.Forms keeps PropertyStore.forms in the application's isolated storage
        /// instead.
        /// </summary>
        public static string FilePath { get; set; } = Path.Combine(Path.GetTempPath(), "xamarin-forms-device", "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            try
            {
                if (File.Exists(FilePath))
                    using (var stream = File.OpenRead(FilePath))
                        properties = (Dictionary<string, object>)Serializer.ReadObject(stream);
            }
            catch (Exception e) when (e is SerializationException || e is IOException)
            {
                Console.Error.WriteLine("Could not read the saved properties: " + e.Message);
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(directory);
            var temporary = FilePath + ".tmp";
            using (var stream = File.Create(temporary))
                Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            File.Move(temporary, FilePath, true);
            return Task.CompletedTask;
        }
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub gives an empty dictionary, unlike Xamarin.Forms, whose Android provider fills
        /// it with the styles behind the Device.Styles keys. Those keys resolve to nothing here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;

        /// <summary>
        /// The screen is a fixed 1080 by 1920 pixel portrait one at scale 3 (360 by 640 units),
        /// whatever the device. Xamarin.Forms reads these values from the display's metrics and
        /// follows orientation changes.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The animations' clock: a 16 ms tick on the UI loop while enabled.</summary>
    class AndroidTicker : Ticker
    {
        int generation;
        bool running;

        protected override void EnableTimer()
        {
            if (running)
                return;
            running = true;
            var looper = Looper.MainLooper;
            int current = ++generation;
            void Tick()
            {
                if (!running || current != generation)
                    return;
                SendSignals(-1);
                looper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
            }
            looper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer() => running = false;
    }

    class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => Thread.CurrentThread != Looper.MainLooper.Thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is always Light in this stub, whereas Xamarin.Forms reads the night-mode bits
        /// of the current configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        /// <summary>The callback runs on the loop after the interval, and again while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var looper = Looper.MainLooper;
            void Tick()
            {
                if (callback())
                    looper.PostDelayed(Tick, interval);
            }
            looper.PostDelayed(Tick, interval);
        }

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        /// <summary>Nothing is laid out on the device: every element asks for a fixed small size.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// This stub throws, whereas Xamarin.Forms returns a wrapper over the application's
        /// isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The device stand-in has no isolated storage.");

        public void OpenUriAction(Uri uri) => Forms.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public void QuitApplication() => ((Activity)Forms.Context).Finish();
    }
}
