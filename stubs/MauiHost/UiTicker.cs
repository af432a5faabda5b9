// Stand-in for the phone platform: the animation clock. It fires on the UI thread (through a
// UiDispatcherTimer) while animations run, so MAUI animations change views where a phone would.
using Microsoft.Maui.Animations;

namespace MauiHost;

public class UiTicker : ITicker
{
    #region Fields

    private readonly UiDispatcherTimer _Timer;

    #endregion

    #region Properties

    public bool IsRunning => _Timer.IsRunning;
    public bool SystemEnabled => true;
    public Action Fire { get; set; }

    public int MaxFps
    {
        get => (int)Math.Round(1000 / _Timer.Interval.TotalMilliseconds);
        set => _Timer.Interval = TimeSpan.FromMilliseconds(1000.0 / Math.Max(1, value));
    }

    #endregion

    #region Life cycle

    public UiTicker(UiDispatcher dispatcher)
    {
        _Timer = new UiDispatcherTimer(dispatcher);
        MaxFps = 60;
        _Timer.Tick += (s, e) => Fire?.Invoke();
    }

    #endregion

    #region Methods

    public void Start() => _Timer.Start();

    public void Stop() => _Timer.Stop();

    #endregion
}
