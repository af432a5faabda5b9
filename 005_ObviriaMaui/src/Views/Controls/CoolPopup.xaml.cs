/*
 * Popup base whose close button handler starts CloseAsync without awaiting it.
 */
using CommunityToolkit.Maui.Views;

namespace Obviria.Maui.Views.Controls;

public partial class CoolPopup : Popup
{
    public CoolPopup()
    {
        InitializeComponent();
    }

    void OnCloseClicked(object? sender, EventArgs e)
    {
        CloseAsync();
    }
}
