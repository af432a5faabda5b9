// Stand-in for the phone platform: the host's settings, from key=value arguments.
using System.Globalization;

namespace MauiHost;

public class PhoneSettings
{
    #region Properties

    /// <summary>server=URL: the forecast server's root (Magma.ObviriaRootUrl); the app's own when null.</summary>
    public string Server { get; set; }

    /// <summary>data=FOLDER: the app's data folder.</summary>
    public string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "ObviriaMauiHost");

    /// <summary>width=, height=: the screen in pixels.</summary>
    public int Width { get; set; } = 1080;
    public int Height { get; set; } = 2340;

    /// <summary>dpi=: pixels per device-independent unit.</summary>
    public float Dpi { get; set; } = 2.75f;

    /// <summary>fps=: frames per second of the SKGLView render loops.</summary>
    public int Fps { get; set; } = 10;

    #endregion

    #region Methods

    public static PhoneSettings Parse(IEnumerable<string> args)
    {
        var settings = new PhoneSettings();
        foreach (string arg in args)
        {
            int equal = arg.IndexOf('=');
            if (equal <= 0)
                throw new ArgumentException("Settings are key=value: " + arg);
            string key = arg.Substring(0, equal).ToLowerInvariant();
            string value = arg.Substring(equal + 1);
            switch (key)
            {
                case "server": settings.Server = value.TrimEnd('/'); break;
                case "data": settings.DataFolder = Path.GetFullPath(value); break;
                case "width": settings.Width = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "height": settings.Height = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "dpi": settings.Dpi = float.Parse(value, CultureInfo.InvariantCulture); break;
                case "fps": settings.Fps = int.Parse(value, CultureInfo.InvariantCulture); break;
                default: throw new ArgumentException("Unknown setting: " + key);
            }
        }
        return settings;
    }

    #endregion
}
