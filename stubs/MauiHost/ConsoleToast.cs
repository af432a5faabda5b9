// Stand-in for the phone platform: the toast, printed on the console and kept for Show().
using Obviria.Maui.Services;

namespace MauiHost;

public class ConsoleToast : IToast
{
    /// <summary>The messages shown, oldest first.</summary>
    public List<string> Messages { get; } = new List<string>();

    public void Show(string message)
    {
        lock (Messages)
            Messages.Add(message);
        Console.WriteLine("[toast] " + message);
    }
}
