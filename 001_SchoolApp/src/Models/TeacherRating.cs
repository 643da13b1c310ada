/*
 * Groups a teacher's id and full name with the list of criteria used to rate them, each value set
 * through SetField.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
	public class TeacherRating : BaseEntityModel
	{
        #region Properties
        public int TeacherID { get { return _TeacherID; } set { SetField(ref _TeacherID, value); } }
        int _TeacherID;

        public string TeacherFullName { get { return _TeacherFullName; } set { SetField(ref _TeacherFullName, value); } }
        string _TeacherFullName;

        /// <summary>
        /// Only replacing the whole list goes through SetField; adding to or removing from the list
        /// in place does not.
        /// </summary>
        public List<TeacherRatingCriteria> Criterias { get { return _Criterias; } set { SetField(ref _Criterias, value); } }
        List<TeacherRatingCriteria> _Criterias;
        #endregion
    }
}
