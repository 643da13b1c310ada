/*
 * Numbers the kinds of stored files from 1 to 25, and BaseStoreAzureHelper maps each one to a
 * container suffix and an access flag. The members after PupilReport are extra names for existing
 * values and add no new kind.
 */
namespace SchoolApp.Shared.Helpers
{
    public enum StoreFileType
    {
        DisciplineCourseLesson_File = 1,
        DisciplineCourseLesson_Description = 2,
        DisciplineCourseTestQuestion_Description = 3,
        ClassLessonTimetable_Image = 4,
        WorkshopTimetable_Image = 5,
        SchoolNews_Image = 6,
        DisciplineCourseTestQuestionAnswer_Description = 7,
        DisciplineCourseTestPupilQuestion_Answer = 8,
        DisciplineCourseTestPupilQuestion_File = 9,
        ClassLessonTimetablePupil_File = 10,
        Message_File = 11,
        User_Photo = 12,
        SchoolPayment_File = 13,
        PersonCustomData_File = 14,
        Document = 15,
        Book = 16,
        Request = 17,
        EmailFile = 18,
        DisciplineCourseTest_File = 19,
        Manual_File = 20,
        Poll_Image = 21,
        Audio = 22,
        WorkshopTimetablePupil_File = 23,
        ClassMessage = 24,
        PupilReport = 25,

        // The names the app uses for the types above.
        Message = Message_File,
        /// <summary>
        /// ChatMessageAttachment and Message both equal 11 like Message_File, so turning 11 back
        /// into text may give any of the three names.
        /// </summary>
        ChatMessageAttachment = Message_File,
        News = SchoolNews_Image,
        ServiceRequestAttachment = Request
    }
}
