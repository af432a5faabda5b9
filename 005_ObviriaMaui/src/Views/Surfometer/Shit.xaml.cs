using Logger = Obviria.Core.Data.Logger;
using Microsoft.Maui.Controls.Shapes;
using MELNERIO.Mobile.Business;
using SkiaSharp;
using System.Diagnostics.CodeAnalysis;
using Obviria.BusinessObjects;
using Microsoft.Maui.Primitives;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;

namespace Obviria.Maui.Views.Surfometer;

public partial class Shit : ContentView
{
	/// <summary>
	/// Shows only a fixed welcome label and has no code-behind logic.
	/// </summary>
	public Shit()
	{
		InitializeComponent();
	}
}
