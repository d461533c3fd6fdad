/*
 * Launcher activity that starts the Xamarin.Forms app. OnCreate turns off night mode, installs the
 * AndroidX splash screen, and points the fingerprint plugin at this activity. It then initializes
 * Essentials, Forms and ZXing, and loads the shared App only after all of that is done. Permission
 * results are passed to Essentials, then to ZXing's handler, then to the base class.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

using Plugin.Fingerprint;

using AndroidX.AppCompat.App;
using AndroidX.Core.SplashScreen;

using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Initializer;
using Xamarin.Forms.Platform.Android;

namespace TellaNia.App.Phone.Droid
{
    /// <summary>
    /// The listed configuration changes, such as rotation or screen size, are handled by the
    /// running activity instead of recreating it.
    /// </summary>
    [Activity(Label = "TellaNia.App.Phone", Icon = "@mipmap/icon_round", Theme = "@style/Theme.Splash.New", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;

            // AndroidX requires the splash screen to be installed before base.OnCreate runs.
            var splashScreenView = AndroidX.Core.SplashScreen.SplashScreen.InstallSplashScreen(this);
            base.OnCreate(savedInstanceState);
            // The fingerprint plugin calls this lambda whenever it needs the current activity for
            // its prompt.
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            //ZXing
            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            // Called last because App depends on every platform initialization above.
            LoadApplication(new App());
        }
        /// <summary>
        /// Both libraries see each permission result, so prompts raised by either one can finish.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

}
