// Stand-in for the phone platform: gives MAUI the UI thread's dispatcher. A phone app has one UI
// thread, so every thread gets it (MAUI then marshals to it when IsDispatchRequired).
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public class UiDispatcherProvider : IDispatcherProvider
{
    private readonly UiDispatcher _Dispatcher;

    public UiDispatcherProvider(UiDispatcher dispatcher)
    {
        _Dispatcher = dispatcher;
    }

    public IDispatcher GetForCurrentThread()
    {
        return _Dispatcher;
    }
}
