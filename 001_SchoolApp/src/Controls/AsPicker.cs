
/*
 * Empty subclass of the MAUI picker; it adds no behaviour.
 */
namespace SchoolApp.controls
{
    public class AsPicker : Picker
    {
        public AsPicker()
        {
            
        }
    }
}
