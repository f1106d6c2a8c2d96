// Stand-in for the phone platform's Essentials: Preferences and SecureStorage kept in a file (so a
// restart finds the session as a phone would), the app package files from the app's Resources/Raw,
// Connectivity, AppInfo and a MediaPicker that returns the file the user names with `photo`.
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace DorneVikHost;

/// <summary>A small key-value file; every change is written through.</summary>
class KeyValueFile
{
    readonly string path;
    readonly Dictionary<string, string> values;

    public KeyValueFile(string path)
    {
        this.path = path;
        values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
    }

    public string Get(string key) { lock (values) return values.GetValueOrDefault(key); }
    public bool Contains(string key) { lock (values) return values.ContainsKey(key); }

    public void Set(string key, string value) => Change(() => values[key] = value);
    public bool Remove(string key) { var removed = false; Change(() => removed = values.Remove(key)); return removed; }
    public void Clear() => Change(values.Clear);

    void Change(Action change)
    {
        lock (values)
        {
            change();
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}

class FilePreferences(KeyValueFile file) : IPreferences
{
    static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;
    public bool ContainsKey(string key, string sharedName = null) => file.Contains(Key(key, sharedName));
    public void Remove(string key, string sharedName = null) => file.Remove(Key(key, sharedName));
    /// <summary>
    /// Ignores sharedName and empties the whole file, unlike MAUI Preferences, where Clear with a
    /// shared name clears only the values kept under that name.
    /// </summary>
    public void Clear(string sharedName = null) => file.Clear();
    public void Set<T>(string key, T value, string sharedName = null) => file.Set(Key(key, sharedName), JsonSerializer.Serialize(value));

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        var text = file.Get(Key(key, sharedName));
        return text == null ? defaultValue : JsonSerializer.Deserialize<T>(text);
    }
}

/// <summary>
/// Values are stored as plain text in the key-value file, unlike MAUI SecureStorage, which encrypts
/// them with the platform's key store.
/// </summary>
class FileSecureStorage(KeyValueFile file) : ISecureStorage
{
    public Task<string> GetAsync(string key) => Task.FromResult(file.Get(key));
    public Task SetAsync(string key, string value) { file.Set(key, value); return Task.CompletedTask; }
    public bool Remove(string key) => file.Remove(key);
    public void RemoveAll() => file.Clear();
}

class PackageFileSystem(string packageFolder, string dataFolder) : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;
    public string AppDataDirectory => dataFolder;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(packageFolder, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(packageFolder, filename)));
}

class HostConnectivity : IConnectivity
{
    /// <summary>
    /// Always reports an Ethernet connection with internet access and never raises
    /// ConnectivityChanged, unlike MAUI Connectivity, which follows the device's network.
    /// </summary>
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}

class HostAppInfo(TextWriter output) : IAppInfo
{
    public string PackageName => "com.dornevik.app";
    public string Name => "DorneVik";
    public string VersionString => "1.0";
    public Version Version => new(1, 0);
    public string BuildString => "1";
    public void ShowSettingsUI() => output.WriteLine("(the app's settings screen would open here)");
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

/// <summary>Picking a photo returns the file the user named with the `photo` command, once.</summary>
class HostMediaPicker(TextWriter output) : IMediaPicker
{
    public string NextPhoto { get; set; }
    public bool IsCaptureSupported => true;

    /// <summary>
    /// Shows no picker: returns the path last set in NextPhoto and clears it, so each path is given
    /// once; with none set it returns null, as MAUI does when the user cancels.
    /// </summary>
    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
    {
        var path = NextPhoto;
        NextPhoto = null;
        if (path == null) output.WriteLine("(no photo chosen: name one first with `photo <path>`)");
        return Task.FromResult(path == null ? null : new FileResult(Path.GetFullPath(path)));
    }

    public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) =>
        await PickPhotoAsync(options) is { } photo ? [photo] : [];

    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => PickPhotoAsync(options);
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());
    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
}
