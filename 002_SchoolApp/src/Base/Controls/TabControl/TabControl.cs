
/*
 * StackLayout subclass that adds nothing beyond a parameterless constructor.
 */
namespace SchoolApp.Base.Controls.TabControl
{
    public class TabControl : StackLayout
    {
        public TabControl()
        {
        }
    }
}
