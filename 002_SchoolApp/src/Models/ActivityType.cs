/*
 * Pairs an integer Id with a Name for an activity type, both written through the inherited
 * SetField; neither carries a Validation attribute, so no check applies here.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.ViewModels.Menu.ViewManager;
using SchoolApp.Base.ViewModels.Menu.ViewManager.Modes;
using SchoolApp.Base.Controls.SearchbarView;
using SchoolApp.Base.Rest.GenericOfJsonResult;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class ActivityType : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        private string _Name;
        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
    }
}
