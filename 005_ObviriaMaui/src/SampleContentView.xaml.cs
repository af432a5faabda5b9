/*
 * Code-behind that only builds the view from its XAML markup.
 */
namespace Obviria.Maui;

public partial class SampleContentView : ContentView
{
	public SampleContentView()
	{
		InitializeComponent();
	}
}
