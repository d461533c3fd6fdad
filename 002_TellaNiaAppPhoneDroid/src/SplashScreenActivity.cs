/*
 * Shows the splash theme, forces light mode and starts MainActivity, and NoHistory removes this
 * screen from the back stack once it is left.
 */
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;

namespace TellaNia.App.Phone.Droid
{
    [Activity(Label = "TellaNia.App", Icon = "@mipmap/icon_round", Theme = "@style/Theme.Splash", MainLauncher = false, NoHistory = true)]
    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // App-wide AppCompat setting, applied before MainActivity starts.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
        }

    }
}
