/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Obviria.Maui.Views;

public partial class HelloWorldPage : ContentPage
{
    public HelloWorldPage()
    {
        InitializeComponent();
    }
}
