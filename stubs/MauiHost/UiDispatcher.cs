// Stand-in for the phone platform: the UI thread. One thread runs a queue of actions (MAUI's
// IDispatcher), immediate ones in order and delayed ones when due, with a SynchronizationContext so
// that awaits in page code come back to it, as on a phone's main thread.
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public class UiDispatcher : IDispatcher
{
    #region Fields

    private readonly object _Lock = new object();
    private readonly Queue<Action> _Queue = new Queue<Action>();
    private readonly List<(DateTime Due, long Order, Action Action)> _Delayed = new List<(DateTime, long, Action)>();
    private readonly Thread _Thread;
    private long _Order;

    #endregion

    #region Properties

    public bool IsDispatchRequired => Thread.CurrentThread != _Thread;

    /// <summary>Called with each exception that an action lets out (the UI thread goes on).</summary>
    public Action<Exception> UnhandledException { get; set; }

    #endregion

    #region Life cycle

    public UiDispatcher()
    {
        _Thread = new Thread(Run) { Name = "UI thread", IsBackground = true };
        _Thread.Start();
    }

    #endregion

    #region IDispatcher

    public bool Dispatch(Action action)
    {
        lock (_Lock)
        {
            _Queue.Enqueue(action);
            Monitor.PulseAll(_Lock);
        }
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        lock (_Lock)
        {
            _Delayed.Add((DateTime.UtcNow + delay, _Order++, action));
            Monitor.PulseAll(_Lock);
        }
        return true;
    }

    public IDispatcherTimer CreateTimer()
    {
        return new UiDispatcherTimer(this);
    }

    #endregion

    #region Methods

    /// <summary>Runs func on the UI thread and waits for its result (its exception is thrown here).</summary>
    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired)
            return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action)
    {
        Invoke(() => { action(); return true; });
    }

    /// <summary>Waits until the queue holds nothing due now (delayed actions not yet due are left).</summary>
    public void WaitIdle()
    {
        // Two rounds: an action run by the first may queue more work.
        for (int i = 0; i < 2; i++)
            Invoke(() => true);
    }

    void Run()
    {
        SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
        while (true)
        {
            Action action;
            lock (_Lock)
            {
                while (true)
                {
                    var now = DateTime.UtcNow;
                    var due = _Delayed.Count == 0 ? DateTime.MaxValue : _Delayed.Min(d => d.Due);
                    if (due <= now)
                    {
                        var first = _Delayed.Where(d => d.Due <= now).OrderBy(d => d.Due).ThenBy(d => d.Order).First();
                        _Delayed.Remove(first);
                        _Queue.Enqueue(first.Action);
                    }
                    if (_Queue.Count > 0)
                        break;
                    if (due == DateTime.MaxValue)
                        Monitor.Wait(_Lock);
                    else
                        Monitor.Wait(_Lock, due - now);
                }
                action = _Queue.Dequeue();
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                UnhandledException?.Invoke(ex);
            }
        }
    }

    #endregion
}
