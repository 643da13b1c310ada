// Stand-in for Syncfusion.Maui.ImageEditor's SfImageEditor: shows its Source as an Image.
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.ImageEditor
{
    public class SfImageEditor : Image
    {
    }
}
