/*
 * Carries eight integer counts of school records, from classes and classrooms to users and meals,
 * each written through the inherited SetField.
 */
namespace SchoolApp.Models
{
    /// <summary>
    /// Unlike most models here it has no Id and no Validation attributes, so nothing in it
    /// identifies a record or is checked before use.
    /// </summary>
    public class Administration:SchoolApp.Base.ViewModels.BaseEntityModel
    {


        /// <summary>
        /// Every count is a non-nullable int that starts at zero, so a zero cannot be told apart
        /// from a count that was never set.
        /// </summary>
        private int _NumberOfClasses;
        public int NumberOfClasses { get { return _NumberOfClasses; } set { SetField(ref _NumberOfClasses, value); } }

        private int _NumberOfClassRooms;
        public int NumberOfClassRooms { get { return _NumberOfClassRooms; } set { SetField(ref _NumberOfClassRooms, value); } }

        private int _NumberOfDisciplines;
        public int NumberOfDisciplines { get { return _NumberOfDisciplines; } set { SetField(ref _NumberOfDisciplines, value); } }

        private int _NumberOfPupil;
        public int NumberOfPupil { get { return _NumberOfPupil; } set { SetField(ref _NumberOfPupil, value); } }

        private int _NumberOfTeachers;
        public int NumberOfTeachers { get { return _NumberOfTeachers; } set { SetField(ref _NumberOfTeachers, value); } }

        private int _NumberOfParents;
        public int NumberOfParents { get { return _NumberOfParents; } set { SetField(ref _NumberOfParents, value); } }

        private int _NumberOfUsers;
        public int NumberOfUsers { get { return _NumberOfUsers; } set { SetField(ref _NumberOfUsers, value); } }

        private int _NumberOfMeals;
        public int NumberOfMeals { get { return _NumberOfMeals; } set { SetField(ref _NumberOfMeals, value); } }


    }
}
