/*
 * Answers the platform queries on Android. Display size and density come from the application
 * context's DisplayMetrics, and version and build come from MAUI VersionTracking. Bar heights come
 * from system dimension resources read through ActivityStuff.MainActivity, which must be set
 * before those calls. ShowHideStatusBar keeps the window flags in an instance field between a hide
 * and the following show, so both calls must go to the same instance.
 */
using Android.Graphics;
using Android.Provider;
using Microsoft.Maui.ApplicationModel;
using Obviria.Core;
using Obviria.Maui.Services;
using _Microsoft.Android.Resource.Designer;

namespace Obviria.Maui.Droid.Services;

public class PlatformSpecific_Droid : IPlatformSpecific
{
    Android.Views.WindowManagerFlags _originalFlags;

    /// <summary>
    /// Divides the physical pixel size by the density and truncates to whole units, e.g. 1080x1920
    /// at density 2.625 gives 411x731.
    /// </summary>
    public Size2D GetDisplayScaledSize()
    {
        var trueSize = GetDisplayTrueSize();
        var dpiMultiplicator = GetDPIMultiplicator();

        int width = (int)(trueSize.Width / dpiMultiplicator);
        int height = (int)(trueSize.Height / dpiMultiplicator);

        return new Size2D(width, height);
    }

    public Size2D GetDisplayTrueSize()
    {
        int width = Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;
        int height = Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels;

        return new Size2D(width, height);
    }

    public float GetDPIMultiplicator()
    {
        float density = Android.App.Application.Context.Resources.DisplayMetrics.Density;
        return density;
    }

    public string GetVersion()
    {
        return VersionTracking.CurrentVersion;
    }

    public string GetBuild()
    {
        return VersionTracking.CurrentBuild;
    }

    public Obviria.Maui.Services.Platform GetPlatform()
    {
        return Obviria.Maui.Services.Platform.Android;
    }

    /// <summary>
    /// Static, so every instance shares one amplitude factor; DoHaptic requests a fixed 1000 ms
    /// with it and discards any exception.
    /// </summary>
    static float coef = 1f;
    public void DoHaptic(int force)
    {
        try
        {
            Vibrate v = new Vibrate();
            v.Special(1000, coef);
        }
        catch { };
    }

    public Size2D GetBitmapSize(string resourceId)
    {
        BitmapFactory.Options options = new BitmapFactory.Options();
        // Only the bounds are decoded, so OutWidth and OutHeight are filled without allocating the
        // pixel data.
        options.InJustDecodeBounds = true;
        // File names are mapped to generated drawable field names, e.g. "home-icon.png" becomes
        // home_icon, then read by reflection; a name with no such field throws.
        resourceId = resourceId.Replace('-', '_').Replace(".png", "");
        int resId = (int)typeof(Resource.Drawable).GetField(resourceId).GetValue (null);
        BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, resId, options);

        return new Size2D(options.OutWidth, options.OutHeight);
    }

    public int GetNavigationBarPixelHeight()
    {
        Android.Content.Res.Resources? resources = ActivityStuff.MainActivity!.Resources;
        // GetIdentifier returns 0 when the system has no such dimension, so only a positive id is
        // read.
        int resourceId = resources!.GetIdentifier("navigation_bar_height", "dimen", "android");
        if (resourceId > 0)
        {
            return resources.GetDimensionPixelSize(resourceId);
        }

        // Without a navigation bar size resource, the action bar size from the theme is returned.
        var styledAttributes = ActivityStuff.MainActivity.Theme!.ObtainStyledAttributes(new[] { Android.Resource.Attribute.ActionBarSize });
        int actionBarHeight = (int)styledAttributes.GetDimension(0, 0);
        styledAttributes.Recycle();

        return actionBarHeight;
    }

    public int GetStatusBarPixelHeight()
    {
        Android.Content.Res.Resources? resources = ActivityStuff.MainActivity!.Resources;
        // The result stays 0 when the system defines no status bar height resource.
        int resourceId = resources!.GetIdentifier("status_bar_height", "dimen", "android");
        int result = 0;
        if (resourceId > 0)
        {
            result = resources.GetDimensionPixelSize(resourceId);
        }
        return result;
    }

    public void ShowHideStatusBar(bool show)
    {
        var window = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity!.Window;
        var attrs = window!.Attributes;
        if (show)
        {
            attrs!.Flags = _originalFlags; //Remove Fullscreen flag
            window.Attributes = attrs;
        }
        else
        {
            // The current flags are saved before Fullscreen is added, so the show branch restores
            // exactly these flags.
            _originalFlags = attrs!.Flags;
            attrs.Flags |= Android.Views.WindowManagerFlags.Fullscreen; //Enable Fullscreen 
            window.Attributes = attrs;
        }
    }
}
