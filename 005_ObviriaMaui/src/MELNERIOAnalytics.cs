/*
 * Forwards app events to an analytics service resolved once, together with a readable platform
 * name. The OnFavorite and OnDeviceRotated helpers build a category from the action and the source
 * screen, then pass the platform name as the label through SendEvent. Each send swallows
 * exceptions and skips when no service is registered.
 */
using Obviria.Maui.Services;
using Platform = Obviria.Maui.Services.Platform;

namespace Obviria.Maui;

public static class MELNERIOAnalytics
{

	static string _PlatformName;

    static IFirebaseAnalytics _FirebaseAnalytics;


    /// <summary>
    /// Runs on first use of the class, so MauiProgram.ServiceProvider and an IPlatformSpecific
    /// registration must already exist by then.
    /// </summary>
    static MELNERIOAnalytics()
	{
		var platform = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>()
			.GetPlatform() switch
			{
				Platform.Android => "Android",
				Platform.iOS => "iOS",
				Platform.Windows => "Windows",
                _ => "Unkown"
			};

		_PlatformName = platform;
		_FirebaseAnalytics = MauiProgram.ServiceProvider.GetService<IFirebaseAnalytics>();
    }

    public static void SendToFirebase(string eventId, string paramName, string param)
    {
        try
        {
            _FirebaseAnalytics?.SendEvent(eventId, paramName, param);
        }
        catch (Exception ex)
        {
        }
    }

    public static void SendEvent(string category, string action, string label)
	{
		// iOS requires that events have non-null and non-empty values

		try
		{
			// An empty action or label becomes "-", while the category passes through unchanged.
			if (string.IsNullOrEmpty(action))
			{
				action = "-";
			}

			if (string.IsNullOrEmpty(label))
			{
				label = "-";
			}

			if (_FirebaseAnalytics != null)
			{
				_FirebaseAnalytics.SendEvent(MakeStringOk(category), MakeStringOk(action), MakeStringOk(label));
			}
		}
		catch (Exception ex)
		{
		}
	}

    static string MakeStringOk(string str)
    {
        // Round-trips the text through UTF-8, so it comes back unchanged except that unpaired
        // surrogates become replacement characters; null passes straight through.
        if (str == null) return str;

        string chaineUTF8 = str;

        // Convertir la chaîne en tableau d'octets UTF-8
        Byte[] bytesUTF8 = System.Text.Encoding.UTF8.GetBytes(chaineUTF8);
        return System.Text.Encoding.UTF8.GetString(bytesUTF8);
    }

    public enum ScreenType
	{
		Splash,
		Surfometer, 
        Zones, 
        Spots
    }

	public static void OnFavoriteAdded(string spotName, ScreenType sourceType)
	{
		SendEvent("FAVORITE ADDED from " + sourceType.ToString(), spotName, _PlatformName);
    }

    public static void OnFavoriteRemoved(string spotName, ScreenType sourceType)
    {
        SendEvent("FAVORITE REMOVED from " + sourceType.ToString(), spotName, _PlatformName);
    }

    public static void OnDeviceRotated(bool toLandscape)
    {
        SendEvent("DEVICE ROTATED", toLandscape ? "Landscape" : "Portrait", _PlatformName);
    }
}
