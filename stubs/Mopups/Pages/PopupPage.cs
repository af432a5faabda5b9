// Stand-in for the Mopups library (not served): the page type that MopupService shows over the
// current page (root of 005's InfoDayPopup and NoConnectionMopup XAML).
using Microsoft.Maui.Controls;

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
