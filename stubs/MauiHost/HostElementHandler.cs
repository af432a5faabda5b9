// Stand-in for the phone platform: the platform side of the Application. It has nothing to show;
// it carries the MauiContext (services, animation manager, dispatcher) that MAUI looks up through
// an element's parents, as an app's platform handler does.
using Microsoft.Maui.Handlers;

namespace MauiHost;

public class HostElementHandler : ElementHandler<IElement, object>
{
    public HostElementHandler()
        : base(new PropertyMapper<IElement, HostElementHandler>(), new CommandMapper<IElement, HostElementHandler>())
    {
    }

    protected override object CreatePlatformElement()
    {
        return new object();
    }
}
