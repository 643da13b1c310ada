/*
 * Extends MenuEdit with IsSelected and IsEditable, both written through SetField like the
 * inherited properties.
 */
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class MenuPupilEdit: MenuEdit
    {
        private bool _IsSelected;
        public bool IsSelected { get { return _IsSelected; } set { SetField(ref _IsSelected, value); } }

        private bool _IsEditable;
        public bool IsEditable { get { return _IsEditable; } set { SetField(ref _IsEditable, value); } }
    }
}
