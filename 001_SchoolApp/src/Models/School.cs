/*
 * Holds a school's id, name and region, each kept in a private field and assigned through
 * SetField.
 */
using SchoolApp.Base.ViewModels;
namespace SchoolApp.Models
{
    public class School : BaseEntityModel
    {
        #region Properties
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }
        int _Id;

        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
        string _Name;

        public string Region { get { return _Region; } set { SetField(ref _Region, value); } }
        string _Region;
        #endregion
    }
}
