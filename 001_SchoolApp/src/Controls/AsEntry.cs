
/*
 * Empty subclass of the MAUI text entry; it adds no behaviour.
 */
namespace SchoolApp.controls
{
    public class AsEntry : Entry
    {
        public AsEntry()
        {
            
        }

      
    }
}
