/*
 * Pairs a display text with a MAUI FileImageSource icon; Timetable keeps a list of these in its
 * Icons property, and both setters go through SetField.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class TimetableIcon : BaseEntityModel
    {       
        private string _Text;
        public string Text
        {
            get { return _Text; }
            set { SetField(ref _Text, value, nameof(Text)); }
        }

        private Microsoft.Maui.Controls.FileImageSource _Icon;
        public Microsoft.Maui.Controls.FileImageSource Icon
        {
            get { return _Icon; }
            set { SetField(ref _Icon, value, nameof(Icon)); }
        }
    }
}
