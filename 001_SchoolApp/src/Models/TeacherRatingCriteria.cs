/*
 * One rating criterion with its id, name and an integer value, each kept in a private field and
 * set through SetField.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
	public class TeacherRatingCriteria : BaseEntityModel
	{
        #region Properties
        public int CriteriaID { get { return _CriteriaID; } set { SetField(ref _CriteriaID, value); } }
        int _CriteriaID;

        public string CriteriaName { get { return _CriteriaName; } set { SetField(ref _CriteriaName, value); } }
        string _CriteriaName;

        public int Value { get { return _Value; } set { SetField(ref _Value, value); } }
        int _Value;
        #endregion
    }
}
