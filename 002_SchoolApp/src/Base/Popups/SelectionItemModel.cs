/*
 * Items for a selection popup: the abstract base holds a display Name and an IsSelected flag, and
 * each setter goes through SetField so bound views can be told of changes. The two subclasses add
 * only an Id, an int in one and a string in the other, so callers pick the key type their data
 * uses.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public abstract class SelectionItemModel: PropertyChangedBase
    {
        private string _Name;
        private bool _IsSelected;

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                this.SetField(ref _Name, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }

            set
            {
                this.SetField(ref _IsSelected, value);
            }
        }
    }

    public class SelectionIntItemModel: SelectionItemModel
    {
        private int _Id;

        public int Id
        {
            get
            {
                return _Id;
            }

            set
            {
                this.SetField(ref _Id, value);
            }
        }
    }

    public class SelectionStringItemModel : SelectionItemModel
    {
        private string _Id;

        public string Id
        {
            get
            {
                return _Id;
            }

            set
            {
                this.SetField(ref _Id, value);
            }
        }
    }
}
