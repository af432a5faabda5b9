// Stand-in for the phone platform: the console phone. Arguments are key=value settings
// (server=URL, data=FOLDER, width=, height=, dpi=, fps=); standard input takes the commands of
// PhoneHost.RunCommand, one a line, until quit or the end of the input.
namespace MauiHost;

public static class Program
{
    public static int Main(string[] args)
    {
        var host = new PhoneHost();
        host.Start(PhoneSettings.Parse(args));
        Console.WriteLine($"phone started: {host.Settings.Width}x{host.Settings.Height} px at {host.Settings.Dpi}, data {host.Settings.DataFolder}");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                break;
            try
            {
                string output = host.RunCommand(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
            }
        }
        return 0;
    }
}
