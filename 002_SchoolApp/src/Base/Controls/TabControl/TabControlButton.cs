/*
 * Button whose command makes itself the selected tab button of its grandparent TabControls.
 */
using System;
using Xamarin.Forms;

namespace SchoolApp.Base.Controls.TabControl
{
    public class TabControlButton : GeneralButton
    {
        public TabControlButton()
        {
            Command = new Command(() =>
                {
                    TabControls TabControl = validParentTabs();
                    
                    if (TabControl == null)
                        return;
                    
                    TabControl.SelectedTabButton = this;
                }
            );
        }

 

        /// <summary>
        /// Matches the grandparent's exact runtime type, so a subclass of TabControls does not
        /// match. Any failed check throws, so tapping a button placed elsewhere raises an
        /// exception.
        /// </summary>
        private TabControls validParentTabs()
        {
            if (this.Parent != null &&
                this.Parent.Parent != null &&
                this.Parent.Parent.GetType() == typeof(TabControls))
            {
                return (TabControls)this.Parent.Parent;
            }

            throw new Exception("Grandparent of a TabButton must be a Tabs");
        }
    }
}
