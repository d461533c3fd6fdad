// Stand-in for Mono.Android, AndroidX and Java (the phone): the members the Android head calls, doing the work on this machine.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SkiaSharp;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        // The ids are compiled in as constants; nothing is rewritten at run time here.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum ParcelFileMode
    {
        ReadOnly = 0x10000000
    }

    public class ParcelFileDescriptor
    {
        internal string Path { get; private set; }

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (!file.Exists())
            {
                throw new FileNotFoundException(file.Path);
            }
            return new ParcelFileDescriptor { Path = file.Path };
        }

        /// <summary>
        /// Does nothing here; Android's Close releases the file descriptor, while this stub holds
        /// only a path.
        /// </summary>
        public void Close()
        {
        }
    }
}

namespace Android.Content
{
    public class ContentResolver
    {
    }

    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        // Creates the activity and runs its OnCreate, as the system does for an intent.
        public void StartActivity(Type type)
        {
            // The activity is built and its OnCreate runs inside this call, with no saved state;
            // on Android, StartActivity only sends an intent, and OnCreate runs later on the main
            // thread.
            var activity = (Android.App.Activity)Activator.CreateInstance(type);
            activity.Create(null);
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();

        // A phone always has its documents folder ($HOME/Documents here); .NET returns no path for a missing one.
        private Application()
        {
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
        }
    }

    public class Activity : Android.Content.Context
    {
        public Application Application => (Application)Application.Context;

        internal void Create(Android.OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightNo = 1;
        public static int DefaultNightMode { get; set; } = -1;
    }
}

namespace AndroidX.Core.SplashScreen
{
    public class SplashScreen
    {
        // The text screen has no splash to show; the app's first page follows at once.
        public static SplashScreen InstallSplashScreen(Android.App.Activity activity)
        {
            return new SplashScreen();
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The device id is made on first use and kept in the home folder, so it stays the same across runs.
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // Any other setting name gives null here, unlike Android, which looks up the named
                // secure setting.
                if (name != AndroidId)
                {
                    return null;
                }
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ".android_id");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                }
                return File.ReadAllText(file).Trim();
            }
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
    }

    public class Paint
    {
    }

    public class Rect
    {
    }

    public class Matrix
    {
    }

    public class Bitmap
    {
        public sealed class Config
        {
            public static readonly Config Argb8888 = new Config();
        }

        internal SKBitmap Pixels { get; }

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        public int Width => Pixels.Width;
        public int Height => Pixels.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            var pixels = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
            pixels.Erase(SKColors.Transparent);
            return new Bitmap(pixels);
        }

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    pixels[offset + row * stride + col] = (int)(uint)Pixels.GetPixel(x + col, y + row);
                }
            }
        }

        public void Recycle()
        {
            Pixels.Dispose();
        }
    }

    public static class BitmapFactory
    {
        // Decodes PNG, JPEG and the other formats SkiaSharp reads; null when the file is no image.
        public static Bitmap DecodeFile(string pathName)
        {
            var pixels = File.Exists(pathName) ? SKBitmap.Decode(pathName) : null;
            return pixels == null ? null : new Bitmap(pixels);
        }
    }

    // Records what is drawn, so the text screen can print it.
    public class Canvas
    {
        internal StringBuilder Drawn { get; } = new StringBuilder();

        internal Canvas(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            Drawn.Append($"drew bitmap {bitmap.Width}x{bitmap.Height} at {left},{top}; ");
        }
    }
}

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1
    }

    // Reads page count and page size from the file; the pages it renders stay blank.
    public class PdfRenderer
    {
        private readonly string text;

        public PdfRenderer(Android.OS.ParcelFileDescriptor input)
        {
            text = Encoding.Latin1.GetString(File.ReadAllBytes(input.Path));
            if (!text.StartsWith("%PDF"))
            {
                throw new IOException("not a PDF document");
            }
            // The page count is the largest /Count number anywhere in the file, or 0 when there is
            // none; Android takes it from the parsed document.
            PageCount = Regex.Matches(text, @"/Count\s+(\d+)").Select(m => int.Parse(m.Groups[1].Value)).DefaultIfEmpty(0).Max();
        }

        public int PageCount { get; }

        public Page OpenPage(int index)
        {
            // For an index out of range, Android throws an IllegalArgumentException; this stub
            // throws an ArgumentOutOfRangeException.
            if (index < 0 || index >= PageCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            // Every page gets the size of the first /MediaBox in the file, or 612 by 792 when none
            // is found, whatever the index; Android gives each page its own size. For [0 0 595.28
            // 841.89] the page is 595 by 842.
            var box = Regex.Matches(text, @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]")
                .Select(m => m.Groups.Values.Skip(1).Select(g => double.Parse(g.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray())
                .DefaultIfEmpty(new double[] { 0, 0, 612, 792 }).First();
            return new Page { Width = (int)Math.Round(box[2] - box[0]), Height = (int)Math.Round(box[3] - box[1]) };
        }

        public void Close()
        {
        }

        public class Page
        {
            public int Width { get; internal set; }
            public int Height { get; internal set; }

            public void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode)
            {
            }

            /// <summary>
            /// On Android a page must be closed before the next OpenPage, which otherwise throws;
            /// this stub keeps no open page, so it never throws for that.
            /// </summary>
            public void Close()
            {
            }
        }
    }
}

namespace Android.Views
{
    public class View
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        // The text screen draws the view anew for every screen it prints.
        public void Invalidate()
        {
        }
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    // Loads nothing; it keeps the address it was asked to load, which the text screen prints.
    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        internal string Url { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public bool Exists()
        {
            return System.IO.File.Exists(Path) || Directory.Exists(Path);
        }
    }
}

namespace Java.Net
{
    internal static class NamespaceHolder
    {
    }
}
