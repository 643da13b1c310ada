namespace SchoolApp.Base.Services
{
    /// <summary>
    /// Size of measured text, in device-independent units.
    /// </summary>
    public class TextSize
    {
        public TextSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }
}
