// Stand-in for SkiaSharp.Views.Maui.Controls (not served): the start-up call. The stand-in views
// need no platform handlers, so there is nothing to register.
using Microsoft.Maui.Hosting;

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder)
        {
            return builder;
        }
    }
}
