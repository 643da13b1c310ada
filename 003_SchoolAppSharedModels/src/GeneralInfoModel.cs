/*
 * Holds nine integer counts: classes, class rooms, disciplines, pupils, teachers, parents, users,
 * workshops and meals. Each defaults to zero, so a count that is never set reads as zero.
 */
namespace SchoolApp.Shared.Models
{
    public class GeneralInfoModel
    {
        public int NumberOfClasses { get; set; }
        public int NumberOfClassRooms { get; set; }
        public int NumberOfDisciplines { get; set; }
        public int NumberOfPupil { get; set; }
        public int NumberOfTeachers { get; set; }
        public int NumberOfParents { get; set; }
        public int NumberOfUsers { get; set; }
        public int NumberOfWorkshop { get; set; }
        public int NumberOfMeals { get; set; }
    }
}
