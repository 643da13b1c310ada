/*
 * Holds a region's id and name, each kept in a private field and set through SetField.
 */
using SchoolApp.Base.ViewModels;
namespace SchoolApp.Models
{
    public class SchoolRegion : BaseEntityModel
    {
        #region Properties
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }
        int _Id;

        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
        string _Name;

        #endregion
    }
}
