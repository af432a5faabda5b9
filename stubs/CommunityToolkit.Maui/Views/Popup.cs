// Stand-in for CommunityToolkit.Maui (not served): a ContentView-based popup with the members 005
// uses.
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        public Task CloseAsync()
        {
            return Task.CompletedTask;
        }
    }
}
