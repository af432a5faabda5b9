// Stand-in for the phone platform: a timer whose Tick runs on the UI thread (Device timers, MAUI's
// IDispatcherTimer).
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public class UiDispatcherTimer : IDispatcherTimer
{
    #region Fields

    private readonly UiDispatcher _Dispatcher;
    private int _Generation;

    #endregion

    #region Properties

    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning { get; private set; }

    #endregion

    #region Events

    public event EventHandler Tick;

    #endregion

    #region Life cycle

    public UiDispatcherTimer(UiDispatcher dispatcher)
    {
        _Dispatcher = dispatcher;
    }

    #endregion

    #region Methods

    public void Start()
    {
        if (IsRunning)
            return;
        IsRunning = true;
        Schedule(Interlocked.Increment(ref _Generation));
    }

    public void Stop()
    {
        IsRunning = false;
        Interlocked.Increment(ref _Generation);
    }

    void Schedule(int generation)
    {
        _Dispatcher.DispatchDelayed(Interval, () =>
        {
            if (!IsRunning || generation != _Generation)
                return;
            if (!IsRepeating)
                IsRunning = false;
            Tick?.Invoke(this, EventArgs.Empty);
            if (IsRunning && generation == _Generation)
                Schedule(generation);
        });
    }

    #endregion
}
