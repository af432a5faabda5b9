/*
 * Holds a static, settable reference to the main activity; the bar-height queries need it set
 * first.
 */
namespace Obviria.Maui.Droid;

public static class ActivityStuff
{
    public static Android.App.Activity? MainActivity { get; set; }
}
