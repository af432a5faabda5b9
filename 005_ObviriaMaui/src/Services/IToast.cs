/*
 * Declares a single method that displays a text message to the user.
 */
namespace Obviria.Maui.Services;

public interface IToast
{
    void Show(string message);
}
