// Stand-in for MAUI's MessagingCenter (public in the MAUI this app was written for, internal in MAUI
// 10): a message sent by a sender type under a name reaches every live subscriber to that pair.
namespace Microsoft.Maui.Controls;

/// <summary>
/// Unlike MAUI, which throws ArgumentNullException for a null subscriber or callback and takes an
/// optional source to filter senders, this stub checks neither and has no source argument.
/// </summary>
public static class MessagingCenter
{
    record Subscription(WeakReference Subscriber, Type Sender, Type Argument, string Message, Action<object, object> Callback);

    static readonly List<Subscription> subscriptions = new();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class =>
        Add(subscriber, typeof(TSender), null, message, (s, _) => callback((TSender)s));

    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class =>
        Add(subscriber, typeof(TSender), typeof(TArgs), message, (s, a) => callback((TSender)s, (TArgs)a));

    public static void Send<TSender>(TSender sender, string message) where TSender : class =>
        Deliver(sender, typeof(TSender), null, message, null);

    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class =>
        Deliver(sender, typeof(TSender), typeof(TArgs), message, args);

    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class =>
        Remove(s => s.Subscriber.Target == subscriber && s.Sender == typeof(TSender) && s.Argument == null && s.Message == message);

    public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class =>
        Remove(s => s.Subscriber.Target == subscriber && s.Sender == typeof(TSender) && s.Argument == typeof(TArgs) && s.Message == message);

    static void Add(object subscriber, Type sender, Type argument, string message, Action<object, object> callback)
    {
        lock (subscriptions) subscriptions.Add(new Subscription(new WeakReference(subscriber), sender, argument, message, callback));
    }

    static void Remove(Predicate<Subscription> match)
    {
        lock (subscriptions) subscriptions.RemoveAll(match);
    }

    static void Deliver(object sender, Type senderType, Type argument, string message, object args)
    {
        List<Subscription> targets;
        lock (subscriptions)
        {
            subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
            targets = subscriptions.Where(s => s.Message == message && s.Argument == argument && s.Sender.IsAssignableFrom(senderType)).ToList();
        }
        foreach (var target in targets) target.Callback(sender, args);
    }
}
