// Stand-in for the Mopups library (not served): the start-up call. MopupService needs no platform
// set-up here, so there is nothing to register.
using Microsoft.Maui.Hosting;

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}
