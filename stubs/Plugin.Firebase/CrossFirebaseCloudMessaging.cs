// Stand-in for Plugin.Firebase cloud messaging: the push service can't be had here, so this plain
// stand-in gives this install one token of its own, kept in Preferences.
namespace Plugin.Firebase.CloudMessaging;

public interface IFirebaseCloudMessaging
{
    Task CheckIfValidAsync();
    Task<string> GetTokenAsync();
}

public static class CrossFirebaseCloudMessaging
{
    public static IFirebaseCloudMessaging Current { get; } = new InstallTokenMessaging();

    class InstallTokenMessaging : IFirebaseCloudMessaging
    {
        const string Key = "PushInstallToken";

        /// <summary>Like the service's own check, this completes later, not at once.</summary>
        public async Task CheckIfValidAsync() => await Task.Yield();

        public async Task<string> GetTokenAsync()
        {
            await Task.Yield();
            var token = Preferences.Default.Get(Key, (string)null);
            if (token == null)
            {
                token = Guid.NewGuid().ToString("N");
                Preferences.Default.Set(Key, token);
            }
            return token;
        }
    }
}
