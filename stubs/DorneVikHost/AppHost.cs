// Stand-in for the Android host: starts the app as the platform does (MauiProgram, the App from DI,
// a window with a handler), shows the current page as text after every command and carries out the
// user's typed commands: tap, type, pick, check, date, photo, scroll, back, go, answer, quit.
using System.Reflection;
using DorneVik;
using DorneVik.CustomControls;
using MauiPopup.Views;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace DorneVikHost;

public sealed class AppHost : IDisposable
{
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);

    readonly CancellationTokenSource stop = new();
    readonly Queue<AlertArguments> alerts = new();
    readonly string packageFolder;
    readonly string dataFolder;
    HostMediaPicker mediaPicker;

    public AppHost(string packageFolder, string dataFolder, TextWriter output)
    {
        this.packageFolder = packageFolder;
        this.dataFolder = Directory.CreateDirectory(dataFolder).FullName;
        Output = output;
    }

    public MainLoop Loop { get; } = new();
    public TextWriter Output { get; }
    public Screen Screen { get; } = new();
    public MauiApp MauiApp { get; private set; }
    public Window Window { get; private set; }
    public Shell Shell => Window?.Page as Shell;
    public TimeSpan SettleTime { get; set; } = TimeSpan.FromMilliseconds(300);

    public void Start()
    {
        Loop.OnError = e => Output.WriteLine(Environment.GetEnvironmentVariable("DORNEVIK_HOST_DEBUG") != null ? $"! {e}" : $"! {e.GetBaseException().Message}");
        new Thread(() => Loop.Run(stop.Token)) { IsBackground = true, Name = "main" }.Start();
        while (Loop.Thread == null) Thread.Sleep(10);
        Loop.Invoke(() =>
        {
            InstallPlatform();
            MauiApp = MauiProgram.CreateMauiApp();
            var context = new MauiContext(new HostServices(MauiApp.Services, ShowAlert));
            var app = (Application)MauiApp.Services.GetRequiredService<IApplication>();
            Application.Current = app;
            Window = (Window)((IApplication)app).CreateWindow(new ActivationState(context));
            Window.Handler = new HostWindowHandler(context);
            // The platform subscribes the window's alert manager once the window's page is shown.
            var alertManager = typeof(Window).GetProperty("AlertManager", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(Window);
            alertManager.GetType().GetMethod("Subscribe")!.Invoke(alertManager, null);
            ShowCurrentContent();
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
            return 0;
        });
        Loop.Settle(SettleTime, TimeSpan.FromSeconds(15), WaitingForUser);
    }

    /// <summary>An alert or a popup is open: the handler that opened it waits for the user.</summary>
    bool WaitingForUser()
    {
        lock (alerts)
            if (alerts.Count > 0) return true;
        return Loop.Invoke(() => Shell?.Navigation.ModalStack.LastOrDefault() is BasePopupPage);
    }

    /// <summary>
    /// As the platform's Shell renderer does, the page of the current tab is created as soon as the
    /// tab becomes current, so that it takes part in the navigation that made it current.
    /// </summary>
    void ShowCurrentContent()
    {
        void Follow(BindableObject element) => element.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Shell.CurrentItem)) CreateCurrentPage();
        };
        Follow(Shell);
        Shell.Navigated += (_, _) => ShowPages();
        Window.ModalPushed += (_, _) => ShowPages();
        foreach (var item in Shell.Items)
        {
            Follow(item);
            foreach (var section in item.Items) Follow(section);
        }
        CreateCurrentPage();
    }

    void CreateCurrentPage()
    {
        try
        {
            if (Shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content) ShowPage(content.GetOrCreateContent());
        }
        catch (Exception e)
        {
            Loop.OnError(e);
        }
    }

    /// <summary>A page on the screen gets a handler, as the platform gives it one.</summary>
    void ShowPage(Page page)
    {
        if (page != null && page.Handler == null) page.Handler = new HostPageHandler(Window.Handler.MauiContext);
    }

    void ShowPages()
    {
        ShowPage(Shell.CurrentPage);
        foreach (var modal in Shell.Navigation.ModalStack) ShowPage(modal);
    }

    void InstallPlatform()
    {
        HttpCalls.Watch();
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new HostFontSizes());
        var dispatcher = new HostDispatcher(Loop);
        DispatcherProvider.SetCurrent(dispatcher);
        Essentials.SetMainThread(Loop);
        var store = new KeyValueFile(Path.Combine(dataFolder, "preferences.json"));
        Essentials.Install(typeof(Preferences), "SetDefault", new FilePreferences(store));
        Essentials.Install(typeof(SecureStorage), "SetDefault", new FileSecureStorage(new KeyValueFile(Path.Combine(dataFolder, "securestorage.json"))));
        Essentials.Install(typeof(FileSystem), "SetCurrent", new PackageFileSystem(packageFolder, dataFolder));
        Essentials.Install(typeof(Connectivity), "SetCurrent", new HostConnectivity());
        Essentials.Install(typeof(AppInfo), "SetCurrent", new HostAppInfo(Output));
        Essentials.Install(typeof(MediaPicker), "SetDefault", mediaPicker = new HostMediaPicker(Output));
    }

    /// <summary>Every alert is shown as text and answered by the user's next command.</summary>
    Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        lock (alerts) alerts.Enqueue(alert);
        var buttons = alert.Accept == null ? $"[{alert.Cancel}]" : $"[{alert.Accept}] / [{alert.Cancel}]";
        Output.WriteLine($"ALERT \"{alert.Title}\": {alert.Message} {buttons}   (answer yes|no)");
        return alert.Result.Task;
    }

    public string Show() => Loop.Invoke(() =>
    {
        ShowPages();
        return Screen.Render(Shell);
    });

    /// <summary>Carries out one command, waits for the screen to settle and gives what it shows.</summary>
    public string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return Show();
        var verb = parts[0].ToLowerInvariant();
        try
        {
            if (verb != "answer") DismissAlerts();
            Loop.Invoke(() => { Run(verb, parts); return 0; });
        }
        catch (Exception e)
        {
            Output.WriteLine($"! {e.GetBaseException().Message}");
        }
        Loop.Settle(SettleTime, TimeSpan.FromSeconds(20), WaitingForUser);
        return Show();
    }

    void DismissAlerts()
    {
        lock (alerts)
            while (alerts.Count > 0) alerts.Dequeue().SetResult(false);
    }

    Screen.Shown Numbered(string[] parts)
    {
        if (parts.Length < 2 || !int.TryParse(parts[1], out var number) || !Screen.Numbered.TryGetValue(number, out var shown))
            throw new ArgumentException("name an element by its number on the screen");
        return shown;
    }

    static string Rest(string[] parts) => parts.Length > 2 ? parts[2] : string.Empty;

    void Run(string verb, string[] parts)
    {
        switch (verb)
        {
            case "tap": Tap(Numbered(parts)); break;
            case "type":
                var input = Numbered(parts).Element as InputView ?? throw new ArgumentException("that is not a text field");
                // The whole text is set in one change, so TextChanged fires once with the full
                // text, where typing on a device changes Text once per keystroke.
                input.Text = Rest(parts);
                break;
            case "pick": Pick(Numbered(parts).Element as CustomDropDownButton ?? throw new ArgumentException("that is not a dropdown"), Rest(parts)); break;
            case "check":
                switch (Numbered(parts).Element)
                {
                    case CheckBox box: box.IsChecked = !box.IsChecked; break;
                    case RadioButton radio: radio.IsChecked = true; break;
                    default: throw new ArgumentException("that is not a check box or radio button");
                }
                break;
            case "date":
                (Numbered(parts).Element as DatePicker ?? throw new ArgumentException("that is not a date")).Date = DateTime.Parse(Rest(parts));
                break;
            case "photo":
                var path = line(parts);
                if (!File.Exists(path)) throw new ArgumentException($"no file {path}");
                mediaPicker.NextPhoto = path;
                Output.WriteLine($"(the next picked photo is {path})");
                break;
            // Fires RemainingItemsThresholdReached at once, whatever the scroll position, even
            // when RemainingItemsThreshold is left at its default of -1, under which MAUI never
            // raises it.
            case "scroll":
                (Numbered(parts).Element as ItemsView ?? throw new ArgumentException("that is not a list")).SendRemainingItemsThresholdReached();
                break;
            case "back": Back(); break;
            case "go": _ = Shell.GoToAsync(line(parts)); break;
            case "answer":
                AlertArguments alert;
                lock (alerts) alert = alerts.Count > 0 ? alerts.Dequeue() : throw new ArgumentException("no alert is open");
                alert.SetResult(parts.Length > 1 && parts[1].StartsWith('y') && alert.Accept != null);
                break;
            case "show": break;
            default: throw new ArgumentException($"unknown command {verb}: tap N, type N text, pick N item, check N, date N yyyy-mm-dd, photo path, scroll N, back, go route, answer yes|no, quit");
        }

        static string line(string[] parts) => string.Join(' ', parts.Skip(1));
    }

    void Tap(Screen.Shown shown)
    {
        switch (shown.Element)
        {
            case ItemsView list when shown.Item != null:
                ((SelectableItemsView)list).SelectedItem = shown.Item;
                return;
            case ShellSection tab:
                ((IShellItemController)tab.Parent).ProposeSection(tab);
                return;
            // A disabled element makes the command fail with an error here; on the device a tap on
            // it does nothing.
            case VisualElement { IsEnabled: false }:
                throw new ArgumentException("that element is disabled");
            // Only Clicked (and so the Command) is raised, for a Button as for an ImageButton; a
            // tap on the device also raises Pressed and Released around it.
            case Button button:
                ((IButton)button).Clicked();
                return;
            case ImageButton imageButton:
                ((IButton)imageButton).Clicked();
                return;
            case CheckBox or RadioButton:
                Run("check", ["check", Screen.Numbered.First(n => n.Value == shown).Key.ToString()]);
                return;
            case View view when Screen.Tappable(view):
                // Each tap recognizer fires once, whatever its NumberOfTapsRequired or Buttons,
                // where on the device one that needs two taps fires only on a double tap.
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    SendTapped.Invoke(tap, [view, null]);
                return;
            default:
                throw new ArgumentException("nothing to tap there");
        }
    }

    /// <summary>Opens the dropdown's popup, then chooses the item whose words match.</summary>
    void Pick(CustomDropDownButton dropDown, string wanted)
    {
        Tap(new Screen.Shown(dropDown));
        _ = Task.Run(() =>
        {
            Loop.Settle(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(5), WaitingForUser);
            Loop.Invoke(() =>
            {
                var popup = Shell.Navigation.ModalStack.LastOrDefault() as BasePopupPage ?? throw new ArgumentException("the dropdown has nothing to choose from");
                var list = ((IVisualTreeElement)popup).GetVisualTreeDescendants().OfType<CollectionView>().First();
                var items = list.ItemsSource.Cast<object>().ToList();
                var item = items.FirstOrDefault(i => Screen.Words(i).Any(w => w.Equals(wanted, StringComparison.OrdinalIgnoreCase)))
                           ?? items.FirstOrDefault(i => Screen.Words(i).Any(w => w.Contains(wanted, StringComparison.OrdinalIgnoreCase)));
                if (item == null)
                {
                    Output.WriteLine($"! no choice \"{wanted}\" in the list");
                    return 0;
                }
                list.SelectedItem = item;
                return 0;
            });
        });
    }

    void Back()
    {
        // Pops directly, without calling the page's or the Shell's OnBackButtonPressed as the
        // Android back button does, so an override there is skipped; at the root it only prints a
        // note, where the back button would leave the app.
        var modal = Shell.Navigation.ModalStack.LastOrDefault();
        if (modal is BasePopupPage) _ = MauiPopup.PopupAction.HidePopup(null);
        else if (modal != null) _ = Shell.Navigation.PopModalAsync();
        else if (Shell.Navigation.NavigationStack.Count > 1) _ = Shell.Navigation.PopAsync();
        else Output.WriteLine("(nothing to go back to)");
    }

    public void Dispose()
    {
        stop.Cancel();
    }
}
