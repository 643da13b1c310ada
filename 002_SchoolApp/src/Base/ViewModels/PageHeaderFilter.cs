/*
 * Header filter entry with an Id and a display Name, both notifying through SetField. It is the
 * kind of value assigned to PageHeaderFilterSelected.
 */
using SchoolApp.Base.Page;

namespace SchoolApp.Base.ViewModels
{
    public class PageHeaderFilter : PropertyChangedBase , IPageHeaderFilter
    {

        #region Properties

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
        #endregion
 
    }
}
