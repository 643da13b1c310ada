// Stand-in for the XAML namespace the Syncfusion packages publish: "http://schemas.syncfusion.com/maui" names the
// Core controls (and, through the Buttons assembly, the Buttons controls).
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/maui", "Syncfusion.Maui.Core")]
