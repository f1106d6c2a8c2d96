/*
 * Android entry activity that hosts the MAUI app and launches it under the splash theme.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace DorneVik
{
    /// <summary>
    /// The listed configuration changes, such as rotation, density and UI mode, do not restart the
    /// activity.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
