/*
 * A diagnostic page that shows what the app can see on the device file system. RefreshAll runs
 * each time the page appears and from the refresh handler. It checks two fixed absolute file paths
 * and several folders, some of them under the app data directory, and writes each result as text
 * into labels and editors. RunBool and RunDirs wrap every check so that a thrown exception shows
 * as a marker string and the rest of the refresh still runs.
 */
namespace Obviria.Maui;

public partial class RemoveMe : ContentPage
{
    private readonly string _file1 = "/data/user/0/air.com.obviria.obviria/files/Obviria.Downloader.Output/Temporary/MELNERIO_Favorites.xml";
    private readonly string _file2 = "/data/user/0/air.com.obviria.obviria/files/Documents/Obviria.Downloader.Output/Temporary/MELNERIO_Favorites.xml";

    public RemoveMe()
    {
        InitializeComponent();
        Exists3PathLabel.Text = _file1;
        Exists4PathLabel.Text = _file2;

        VersionLabel.Text = $"App Version: {AppInfo.VersionString} (Build {AppInfo.BuildString})";
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        RefreshAll();
    }

    private void OnRefreshClicked(object? sender, EventArgs e)
    {
        RefreshAll();
    }

    private void RefreshAll()
    {
        string appDirSafe;
        try
        {
            appDirSafe = FileSystem.AppDataDirectory ?? "";
            AppDirLabel.Text = string.IsNullOrEmpty(appDirSafe) ? "excpetion" : appDirSafe;
        }
        catch
        {
            // Setting an empty base lets the folder listings below still run. With an empty base,
            // CombineSafe returns the relative path alone, which is then resolved against the
            // current directory.
            appDirSafe = "";
            AppDirLabel.Text = "excpetion";
        }

        Exists1Label.Text = RunBool(() => Directory.Exists("/data/user/0"));
        Exists2Label.Text = RunBool(() => Directory.Exists("/data/user/0/air.com.obviria.obviria"));
        Exists3Label.Text = RunBool(() => File.Exists(_file1));
        Exists4Label.Text = RunBool(() => File.Exists(_file2));

        Dirs1Editor.Text = RunDirs(() => Directory.GetDirectories(appDirSafe), "appDir");
        DirsBEditor.Text = RunDirs(() => Directory.GetDirectories(CombineSafe(appDirSafe, "Documents/Obviria.Downloader.Output")), "dirsB");
        Dirs3Editor.Text = RunDirs(() => Directory.GetDirectories(CombineSafe(appDirSafe, "Documents/Obviria.Downloader.Output/Temporary")), "dirs3");
        Dirs4Editor.Text = RunDirs(() => Directory.GetDirectories("/data/user/0/air.com.obviria.obviria/files"), "dirs4");
        Dirs5Editor.Text = RunDirs(() => Directory.GetDirectories("/data/user/0/air.com.obviria.obviria/"), "dirs5");
    }

    /// <summary>
    /// Turns the check's result into "true" or "false", or into the marker string if the check
    /// throws.
    /// </summary>
    private static string RunBool(Func<bool> op)
    {
        try { return op() ? "true" : "false"; }
        catch { return "excpetion"; }
    }

    /// <summary>
    /// Formats a listing as a count line followed by one path per line. For example, two folders
    /// give "2 item(s)" and then both paths.
    /// </summary>
    private static string RunDirs(Func<string[]> op, string label)
    {
        try
        {
            var arr = op() ?? Array.Empty<string>();
            if (arr.Length == 0) return "0 item";
            return $"{arr.Length} item(s){Environment.NewLine}" + string.Join(Environment.NewLine, arr);
        }
        catch
        {
            return "excpetion";
        }
    }

    /// <summary>
    /// Adds a slash only when the base does not already end with one, so "a" plus "b" and "a/" plus
    /// "b" both give "a/b".
    /// </summary>
    private static string CombineSafe(string basePath, string relative)
    {
        if (string.IsNullOrEmpty(basePath)) return relative ?? "";
        if (string.IsNullOrEmpty(relative)) return basePath;
        if (!basePath.EndsWith("/")) return basePath + "/" + relative;
        return basePath + relative;
    }
}
