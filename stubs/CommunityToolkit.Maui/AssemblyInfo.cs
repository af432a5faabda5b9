// Stand-in for CommunityToolkit.Maui (not served): the XML namespace that 005's XAML names as
// xmlns:toolkit, mapped to the stand-in's Popup.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
