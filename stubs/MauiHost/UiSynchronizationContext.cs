// Stand-in for the phone platform: the UI thread's SynchronizationContext, posting to UiDispatcher.
namespace MauiHost;

public class UiSynchronizationContext : SynchronizationContext
{
    private readonly UiDispatcher _Dispatcher;

    public UiSynchronizationContext(UiDispatcher dispatcher)
    {
        _Dispatcher = dispatcher;
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        _Dispatcher.Dispatch(() => d(state));
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        _Dispatcher.Invoke(() => d(state));
    }

    /// <summary>
    /// Returns this same context, where the base SynchronizationContext gives a new plain one.
    /// </summary>
    public override SynchronizationContext CreateCopy()
    {
        return this;
    }
}
