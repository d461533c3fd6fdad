// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity and the renderer bases the Android head extends, on the text screen.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        // As on the phone: platform services and idiom first, then the ExportRenderer and Dependency attributes of the
        // app's assemblies, so DependencyService finds the Android head's services before the app registers its own.
        public static void Init(Context activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            TextScreen.Show(application);
        }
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

    // What the text screen needs of a renderer: take an element, tell what it shows.
    internal interface IScreenRenderer
    {
        void SetElement(VisualElement element);
        string Shown();
    }

    public abstract class ScreenRenderer<TElement> : global::Android.Views.View, IScreenRenderer, IRegisterable where TElement : VisualElement
    {
        protected ScreenRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        void IScreenRenderer.SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        string IScreenRenderer.Shown() => Shown();

        internal abstract string Shown();

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class ImageRenderer : ScreenRenderer<Image>
    {
        public ImageRenderer(Context context) : base(context)
        {
        }

        protected virtual bool DrawChild(global::Android.Graphics.Canvas canvas, global::Android.Views.View child, long drawingTime)
        {
            return false;
        }

        // A draw pass on a phone-wide canvas; the screen prints what was drawn.
        internal override string Shown()
        {
            var canvas = new global::Android.Graphics.Canvas(1080, 1920);
            DrawChild(canvas, null, 0);
            return canvas.Drawn.Length == 0 ? "drew nothing" : canvas.Drawn.ToString().TrimEnd(' ', ';');
        }
    }

    public class WebViewRenderer : ScreenRenderer<WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        public global::Android.Webkit.WebView Control { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            Control = Control ?? new global::Android.Webkit.WebView(Context);
            // Only URL sources are loaded; Xamarin's renderer also loads HTML sources, which leave
            // Control's Url unset here.
            if (e.NewElement?.Source is UrlWebViewSource url)
            {
                Control.LoadUrl(url.Url);
            }
        }

        internal override string Shown() => "loaded " + (Control?.Url ?? "nothing");
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary: Xamarin's Android provider fills in the system styles behind
        /// Device.Styles, so lookups of those keys find nothing here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Animations finish at their first tick, so the screen settles at once.
    internal class ScreenTicker : Ticker
    {
        private bool enabled;

        protected override void EnableTimer()
        {
            enabled = true;
            TextScreen.Post(Tick);
        }

        protected override void DisableTimer() => enabled = false;

        private void Tick()
        {
            if (enabled)
            {
                SendSignals(100000);
                TextScreen.Post(Tick);
            }
        }
    }

    internal class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !TextScreen.IsUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light, unlike Xamarin on Android, which follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => TextScreen.Post(action);

        public Ticker CreateTicker() => new ScreenTicker();

        // Every assembly of the app: the ones beside the program and the ones already loaded.
        public Assembly[] GetAssemblies()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => AssemblyName.ReferenceMatchesDefinition(a.GetName(), name)))
                    {
                        Assembly.Load(name);
                    }
                }
                catch (Exception)
                {
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: case NamedSize.Subtitle: return 20;
                case NamedSize.Header: case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the text screen");

        /// <summary>
        /// Only prints the address; on the phone the address is opened in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => TextScreen.Print("(opened " + uri + ")");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => TextScreen.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication() => TextScreen.Quit();

        /// <summary>
        /// Every view measures 100 by 40 whatever the constraints, where Xamarin measures the
        /// native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }
}
