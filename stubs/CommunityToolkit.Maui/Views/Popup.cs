// Stand-in for CommunityToolkit.Maui (not served): a ContentView-based popup with the members 005
// uses. Whoever shows it listens to Closed to take it away.
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        public event EventHandler Closed;

        public Task CloseAsync()
        {
            Closed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
