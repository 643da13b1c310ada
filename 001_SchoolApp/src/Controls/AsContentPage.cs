
/*
 * Empty subclass of the MAUI content page; it adds no behaviour.
 */
namespace SchoolApp.controls
{
    public class AsContentPage : ContentPage
    {
        public AsContentPage()
        {

        }
    }
}
