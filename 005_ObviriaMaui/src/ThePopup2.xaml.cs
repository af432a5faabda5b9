/*
 * A popup whose CloseCommand, bound against the popup itself, closes it asynchronously.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Views;

namespace Obviria.Maui;

public partial class ThePopup2 : Popup
{
	public ICommand CloseCommand { get; }

	public ThePopup2()
	{
		InitializeComponent();
		CloseCommand = new Command(() => CloseAsync());
		this.BindingContext = this;
	}
}
