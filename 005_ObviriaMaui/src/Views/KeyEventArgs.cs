/*
 * Event data that carries one optional Key string to its handlers.
 */
namespace Obviria.Maui.Views;

public class KeyEventArgs : EventArgs
{
    public string? Key { get; set; }
}
