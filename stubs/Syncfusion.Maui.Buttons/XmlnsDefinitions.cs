// Stand-in for the XAML namespace the Syncfusion packages publish: "http://schemas.syncfusion.com/maui" names the
// Buttons controls (and, through the Core assembly, the Core controls).
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/maui", "Syncfusion.Maui.Buttons")]
