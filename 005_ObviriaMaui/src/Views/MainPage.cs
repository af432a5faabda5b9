namespace Obviria.Maui.Views;

/// <summary>
/// The empty first page of the alternative splash (Splash2).
/// </summary>
public class MainPage : ContentPage
{
}
