// Stand-in for the Android host's threading and window: one main thread that runs queued work (the
// dispatcher, MainThread and the async continuations of UI code), and a window handler holding the
// MauiContext, through which Shell makes its pages with DI and alerts reach the user.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace DorneVikHost;

/// <summary>The main thread's queue; async UI code continues here as on a phone's UI thread.</summary>
public sealed class MainLoop : SynchronizationContext
{
    readonly BlockingCollection<Action> queue = new();
    public Thread Thread { get; private set; }
    public DateTime LastWork { get; private set; } = DateTime.UtcNow;
    public int Pending => queue.Count;
    public Action<Exception> OnError { get; set; }

    int operations;

    /// <summary>Async void methods (the UI's event handlers) under way.</summary>
    public int Operations => operations;

    public override void OperationStarted() => Interlocked.Increment(ref operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == Thread)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Post(_ => { try { d(state); } finally { done.Set(); } }, null);
        done.Wait();
    }

    public void Run(CancellationToken stop)
    {
        Thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        try
        {
            foreach (var work in queue.GetConsumingEnumerable(stop))
            {
                try { work(); }
                catch (Exception e) { OnError?.Invoke(e); }
                LastWork = DateTime.UtcNow;
            }
        }
        catch (OperationCanceledException) { }
    }

    /// <summary>Runs the function on the main thread and gives its result.</summary>
    public T Invoke<T>(Func<T> function)
    {
        T result = default;
        Exception error = null;
        Send(_ => { try { result = function(); } catch (Exception e) { error = e; } }, null);
        if (error != null) throw new InvalidOperationException(error.Message, error);
        return result;
    }

    /// <summary>
    /// Waits until no call to the server and no event handler is under way (but one that waits
    /// for the user's answer) and the main thread has been idle for a moment, as a screen settles.
    /// </summary>
    public void Settle(TimeSpan quiet, TimeSpan longest, Func<bool> waitingForUser = null)
    {
        var until = DateTime.UtcNow + longest;
        while (DateTime.UtcNow < until)
        {
            Thread.Sleep(50);
            var handlersDone = Operations <= 0 || (waitingForUser?.Invoke() ?? false);
            if (Pending == 0 && HttpCalls.Running == 0 && handlersDone && DateTime.UtcNow - LastWork > quiet && DateTime.UtcNow - HttpCalls.LastEnd > quiet) return;
        }
    }
}

/// <summary>Counts the HTTP calls under way, from the events HttpClient reports.</summary>
public sealed class HttpCalls : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    static int running;
    public static int Running => running;
    public static DateTime LastEnd { get; private set; } = DateTime.MinValue;

    public static void Watch() => DiagnosticListener.AllListeners.Subscribe(new HttpCalls());

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref running);
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
        {
            Interlocked.Decrement(ref running);
            LastEnd = DateTime.UtcNow;
        }
    }

    public void OnCompleted() { }
    public void OnError(Exception error) { }
}

class HostDispatcher(MainLoop loop) : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => Thread.CurrentThread != loop.Thread;
    public bool Dispatch(Action action) { loop.Post(_ => action(), null); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }
    public IDispatcherTimer CreateTimer() => new HostTimer(this);
    public IDispatcher GetForCurrentThread() => this;

    class HostTimer(HostDispatcher dispatcher) : IDispatcherTimer
    {
        Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ => dispatcher.Dispatch(() =>
            {
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}

/// <summary>The app's services, with the alert seam MAUI asks the window's context for.</summary>
class HostServices(IServiceProvider app, Func<Page, AlertArguments, Task<bool>> alert) : IServiceProvider, IKeyedServiceProvider
{
    const string AlertKey = "Microsoft.Maui.Controls.DisplayAlert";

    public object GetService(Type serviceType) => app.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) =>
        
        AlertKey.Equals(serviceKey) && serviceType == typeof(Func<Page, AlertArguments, Task<bool>>) ? alert : (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for {serviceKey}");
}

/// <summary>
/// A shown page's handler: the page is then on the platform, so that what it asked for before
/// (alerts, Loaded) takes place.
/// </summary>
class HostPageHandler(IMauiContext context) : IViewHandler
{
    public bool HasContainer { get; set; }
    public object ContainerView => null;
    public object PlatformView => null;
    public IView VirtualView { get; private set; }
    IElement IElementHandler.VirtualView => VirtualView;
    public IMauiContext MauiContext { get; private set; } = context;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = (IView)view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object args = null) { }
    public void DisconnectHandler() => VirtualView = null;
}

/// <summary>The window's handler: it holds the MauiContext, as the platform's window does.</summary>
class HostWindowHandler(IMauiContext context) : IElementHandler
{
    public object PlatformView => null;
    public IElement VirtualView { get; private set; }
    public IMauiContext MauiContext { get; private set; } = context;
    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object args = null) { }
    public void DisconnectHandler() => VirtualView = null;
}

/// <summary>The platform's named font sizes (Small, Medium, ...), in points.</summary>
class HostFontSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 12,
        NamedSize.Large => 18,
        NamedSize.Title => 22,
        _ => 14
    };
}

static class Essentials
{
    /// <summary>Essentials keeps its defaults behind internal setters; the platform fills them.</summary>
    public static void Install(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [implementation]);

    public static void SetMainThread(MainLoop loop)
    {
        var set = typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!;
        set.Invoke(null, [(Func<bool>)(() => Thread.CurrentThread == loop.Thread), (Action<Action>)(action => loop.Post(_ => action(), null))]);
    }
}
