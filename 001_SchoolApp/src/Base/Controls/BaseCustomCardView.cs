using Microsoft.Maui.Controls.Shapes;

namespace SchoolApp.Base.Controls;

/// <summary>
/// Card: a white, rounded border with a light shadow around its content.
/// </summary>
public class BaseCustomCardView : Border
{
    public BaseCustomCardView()
    {
        StrokeThickness = 0;
        StrokeShape = new RoundRectangle { CornerRadius = 8 };
        BackgroundColor = Colors.White;
        Shadow = new Shadow { Brush = Brush.Black, Opacity = 0.1f, Radius = 4, Offset = new Point(0, 2) };
    }
}
