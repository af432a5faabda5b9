// Stand-in for CommunityToolkit.Maui (not served): the start-up call. The stand-in Popup needs no
// platform set-up, so there is nothing to register.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}
