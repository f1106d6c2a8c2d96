/*
 * Starts the app: the constructor sets the shell as the main page, loads cached static data,
 * blocks until bootstrap values are refreshed, then starts the initial-screen routine without
 * waiting for it. That routine refreshes the stored profile status for a known member and
 * registers a new or changed push token with the backend in the background. It then picks the
 * first screen and, when notifications are marked disabled, offers to open the settings page.
 * Errors from the status refresh and from token registration are swallowed so startup carries on.
 */
using Plugin.Firebase.CloudMessaging;
using DorneVik.Helpers;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.Models.Helpers;

namespace DorneVik;

public partial class App : Application
{
    private ICustomerService customerService;
    public INotificationService NotificationService { get; }
    public App(ICustomerService customerService, INotificationService notificationService )
    {
        InitializeComponent();
        this.customerService = customerService;
        this.NotificationService = notificationService;

        MainPage = new AppShell();
        StaticDataCache.LoadStaticData();
        // Blocks the constructor until bootstrap values load, because SetInitialScreen reads
        // BootstrapData.MemberId straight away.
        Task.Run(async () => await BootstrapData.UpdateBootstrapValuesAsync()).Wait();
        // The method is async void, so the constructor returns at its first await and any later
        // work runs on its own.
        SetInitialScreen();
    }

    protected override Window CreateWindow(IActivationState activationState)
    {
        var window = base.CreateWindow(activationState);

        if (window != null)
        {
            window.Title = "DorneVik Matrimony";
        }
        return window;
    }

    /// <summary>
    /// Any exception from AddDeviceId is swallowed here, so callers cannot tell whether
    /// registration succeeded.
    /// </summary>
    private async Task SaveDeviceIdInDB(string deviceToken, string memberId)
    {
        DeviceIdDto deviceIdDto = new DeviceIdDto() { DeviceId = deviceToken, MemberId = memberId };

        try
        {
            await NotificationService.AddDeviceId(deviceIdDto);
        }
        catch (Exception)
        {
        }
    }

    private async void SetInitialScreen()
    {
        //Refresh the profile status based on the memberid if available in securestorage
        if (!string.IsNullOrEmpty(BootstrapData.MemberId))
        {
            try
            {
                var profileStatus = customerService.GetProfileStatus(BootstrapData.MemberId);
                if (profileStatus != ProfileStatusEnum.NotAuthorized)
                {
                    // The enum is stored as its number in text form, e.g. a value of 3 becomes
                    // "3".
                    string profileStatusValue = ((int)profileStatus).ToString();
                    await SecureStorage.Default.SetAsync("status", profileStatusValue);
                    //refresh bootstrap values with status 
                    await BootstrapData.UpdateBootstrapValuesAsync();
                }
            }
            catch { }
        }

        try
        {
            await CrossFirebaseCloudMessaging.Current.CheckIfValidAsync();
            var token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();

            if (!string.IsNullOrEmpty(token))
            {
                bool containsDeviceToken = Preferences.ContainsKey("DeviceToken");
                // Registers only when no token is saved or the saved one differs, so an unchanged
                // token causes no network call.
                if (!containsDeviceToken || !Equals(Preferences.Get("DeviceToken", string.Empty), token))
                {
                    if (!string.IsNullOrEmpty(BootstrapData.MemberId))
                    {
                        // Fire and forget
                        _ = Task.Run(async () =>
                        {
                            try
                            {
                                // Perform asynchronous operation
                                await SaveDeviceIdInDB(token, BootstrapData.MemberId);

                                //if the token exists, remove it for new token
                                if (Preferences.ContainsKey("DeviceToken"))
                                    Preferences.Remove("DeviceToken");

                                // Runs after SaveDeviceIdInDB returns, and that method swallows
                                // its own errors, so the token is saved whatever AddDeviceId did.
                                Preferences.Set("DeviceToken", token);
                            }
                            catch (Exception ex )
                            {

                            }
                        });
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        // Runs after the awaited status refresh above, so it sees the refreshed bootstrap values.
        RegistrationHelper.SetInitialScreen();

        // Defaults to false when the key is absent, so no prompt is shown.
        bool isnotificationDisabled = Preferences.Get("NotificationDisabled", false);

        if (isnotificationDisabled)
        {
            // Show a confirmation dialog to prompt the user to enable notifications
            bool enableNotifications = await Application.Current.MainPage.DisplayAlert("Please Enable Notifications", "Turn ON notifications for this app to recieve new and liked matches every day", "Go to Settings", "Cancel");

            if (enableNotifications)
            {
                AppInfo.ShowSettingsUI();
            }
        }

    }
}
