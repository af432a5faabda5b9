/*
 * Login popup deriving from CoolPopup; its validate handler closes it without awaiting CloseAsync.
 */
using CommunityToolkit.Maui.Views;
using Mopups.Pages;
using Mopups.Services;

namespace Obviria.Maui.Views.Controls;

public partial class PopupLogin : CoolPopup
{ 
    public PopupLogin()
    {
        InitializeComponent();
    }

    void OnValider(object? sender, EventArgs e)
    {
        CloseAsync();
    }
}
