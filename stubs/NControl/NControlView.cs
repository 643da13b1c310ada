// Stand-in for NControl (package NControl) and NGraphics (package NGraphics): a view that draws
// itself on a canvas and takes raw touches. Nothing here renders or sends touches: the phone
// stand-in draws no pixels, and only the never-reached 002 popups use GeneralButton.

namespace NGraphics
{
    /// <summary>
    /// Invalidate does nothing in this stub, unlike NControl, where it asks the view to be redrawn,
    /// which calls Draw again.
    /// </summary>
    public struct Color
    {
        public Color(double red, double green, double blue, double alpha)
        {
            Red = (float)red;
            Green = (float)green;
            Blue = (float)blue;
            Alpha = (float)alpha;
        }

        public float Red { get; }
        public float Green { get; }
        public float Blue { get; }
        public float Alpha { get; }
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public struct Rect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Pen
    {
        public Pen(Color color, double width = 1)
        {
            Color = color;
            Width = width;
        }

        public Color Color { get; }
        public double Width { get; }
    }

    public abstract class Brush
    {
    }

    public class SolidBrush : Brush
    {
        public SolidBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public interface ICanvas
    {
        void DrawRectangle(Rect frame, Size corner, Pen pen = null, Brush brush = null);
    }
}

namespace NControl.Abstractions
{
    using NGraphics;

    public class NControlView : ContentView
    {
        public virtual void Draw(ICanvas canvas, Rect rect)
        {
        }

        public void Invalidate()
        {
        }

        public virtual bool TouchesBegan(IEnumerable<Point> points) => false;

        public virtual bool TouchesEnded(IEnumerable<Point> points) => false;

        public virtual bool TouchesCancelled(IEnumerable<Point> points) => false;
    }
}
