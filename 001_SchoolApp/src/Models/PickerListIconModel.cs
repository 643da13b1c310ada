/*
 * Turns each picker list icon kind into the image file name to show for it, using an extension
 * method on the enum.
 */
namespace SchoolApp.Models
{
    public enum PickerListIcon
    {
        Class = 1,
        People = 2,
        PeopleGroup = 3,
        Report = 4,
        Discipline = 5,
        Calendar = 6
    }

    public static class PickerListIconConvert
    {
        public static string StringValue(this PickerListIcon icon) => 
            icon switch
            {
                PickerListIcon.Class => "Classroom.png",
                PickerListIcon.PeopleGroup => "User_Account.png",
                PickerListIcon.Report => "Agreement.png",
                PickerListIcon.Discipline => "Report_Card.png",
                PickerListIcon.Calendar => "Calendar.png",
                _ => "User.png"
            };
    }
}
