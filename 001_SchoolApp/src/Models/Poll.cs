/*
 * A poll entry with an id, a name and an image source, each written through the base class's
 * SetField; no logic beyond storing the values.
 */
using Microsoft.Maui.Controls;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class Poll : BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get { return _Id; }
            set { SetField(ref _Id, value); }
        }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }
        private ImageSource _ImageSource;
        public ImageSource ImageSource
        {
            get => _ImageSource;
            set => SetField(ref _ImageSource, value);
        }
    }
}
