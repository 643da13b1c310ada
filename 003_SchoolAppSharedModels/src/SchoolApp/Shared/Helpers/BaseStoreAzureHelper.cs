/*
 * Base for storage helpers that keeps a connection string and school id for subclasses. It maps
 * each StoreFileType to a per-school container name and a public-access flag. Subclasses pass both
 * values through the constructor and read them through the protected properties. The two switches
 * list the same 25 named file types, so each named type gets a school container and true. Any
 * other number gets the shared temp container and false, so a new StoreFileType member needs a
 * case in both switches.
 */
namespace SchoolApp.Shared.Helpers
{
    public abstract class BaseStoreAzureHelper
    {
        /// <summary>
        /// Set only by the constructor; subclasses read it, and nothing here validates it.
        /// </summary>
        protected string StorageConnectionString { get; set; }
        protected int SchoolId { get; set; }

        public BaseStoreAzureHelper(string storageConnectionString, int schoolId)
        {
            StorageConnectionString = storageConnectionString;
            SchoolId = schoolId;
        }

        /// <summary>
        /// Builds the name from the school id, a hyphen and a fixed lowercase suffix, so school 12
        /// with User_Photo gives "12-userphoto". Alias names such as ChatMessageAttachment share a
        /// value with a listed member and get its container.
        /// </summary>
        protected string GetContainerName(StoreFileType fileType)
        {
            switch (fileType)
            {
                case StoreFileType.DisciplineCourseLesson_File:
                    return SchoolId + "-" + "courselesson";
                case StoreFileType.DisciplineCourseLesson_Description:
                    return SchoolId + "-" + "courselessondescr";
                case StoreFileType.DisciplineCourseTestQuestion_Description:
                    return SchoolId + "-" + "coursehomeworkdescr";
                case StoreFileType.DisciplineCourseTestQuestionAnswer_Description:
                    return SchoolId + "-" + "coursehomeworkanswerdescr";
                case StoreFileType.DisciplineCourseTestPupilQuestion_Answer:
                    return SchoolId + "-" + "lessonhomeworkanswerdescr";
                case StoreFileType.DisciplineCourseTestPupilQuestion_File:
                    return SchoolId + "-" + "lessonhomeworkfile";
                case StoreFileType.ClassLessonTimetable_Image:
                    return SchoolId + "-" + "lesson";
                case StoreFileType.WorkshopTimetable_Image:
                    return SchoolId + "-" + "workshop";
                case StoreFileType.SchoolNews_Image:
                    return SchoolId + "-" + "news";
                case StoreFileType.ClassLessonTimetablePupil_File:
                    return SchoolId + "-" + "lessonpupilfile";
                case StoreFileType.WorkshopTimetablePupil_File:
                    return SchoolId + "-" + "workshoplessonpupilfile";
                case StoreFileType.Message_File:
                    return SchoolId + "-" + "messagefile";
                case StoreFileType.User_Photo:
                    return SchoolId + "-" + "userphoto";
                case StoreFileType.SchoolPayment_File:
                    return SchoolId + "-" + "schoolpaymentfile";
                case StoreFileType.PersonCustomData_File:
                    return SchoolId + "-" + "personcustomdatafile";
                case StoreFileType.Document:
                    return SchoolId + "-" + "document";
                case StoreFileType.Book:
                    return SchoolId + "-" + "book";
                case StoreFileType.Request:
                    return SchoolId + "-" + "request";
                case StoreFileType.EmailFile:
                    return SchoolId + "-" + "emailfile";
                case StoreFileType.DisciplineCourseTest_File:
                    return SchoolId + "-" + "courselessontestfile";
                case StoreFileType.Manual_File:
                    return SchoolId + "-" + "manual";
                case StoreFileType.Poll_Image:
                    return SchoolId + "-" + "pollimage";
                case StoreFileType.Audio:
                    return SchoolId + "-" + "audio";
                case StoreFileType.ClassMessage:
                    return SchoolId + "-" + "classmessage";
                case StoreFileType.PupilReport:
                    return SchoolId + "-" + "pupilreport";
                // Unlisted values, including 0 and anything above 25, share "temp" with no school
                // prefix, so files of different schools meet there.
                default:
                    return "temp";
            }
        }

        /// <summary>
        /// Returns true for each of the 25 named StoreFileType values and false only for numbers
        /// outside them.
        /// </summary>
        protected bool IsPublicAccessType(StoreFileType fileType)
        {
            switch (fileType)
            {
                case StoreFileType.ClassLessonTimetable_Image:
                case StoreFileType.DisciplineCourseLesson_Description:
                case StoreFileType.DisciplineCourseTestQuestion_Description:
                case StoreFileType.DisciplineCourseTestQuestionAnswer_Description:
                case StoreFileType.DisciplineCourseLesson_File:
                case StoreFileType.WorkshopTimetable_Image:
                case StoreFileType.SchoolNews_Image:
                case StoreFileType.ClassLessonTimetablePupil_File:
                case StoreFileType.WorkshopTimetablePupil_File:
                case StoreFileType.DisciplineCourseTestPupilQuestion_Answer:
                case StoreFileType.DisciplineCourseTestPupilQuestion_File:
                case StoreFileType.Message_File:
                case StoreFileType.User_Photo:
                case StoreFileType.SchoolPayment_File:
                case StoreFileType.PersonCustomData_File:
                case StoreFileType.Document:
                case StoreFileType.Book:
                case StoreFileType.Request:
                case StoreFileType.EmailFile:
                case StoreFileType.DisciplineCourseTest_File:
                case StoreFileType.Manual_File:
                case StoreFileType.Poll_Image:
                case StoreFileType.Audio:
                case StoreFileType.ClassMessage:
                case StoreFileType.PupilReport:
                    return true;
                default:
                    return false;
            }
        }
    }
}
