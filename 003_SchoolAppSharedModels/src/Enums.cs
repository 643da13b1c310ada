using SchoolApp.Shared.Models.App;
using SchoolApp.Shared.Models.App.Page;

namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Values start at 1, so a default (zero) CalendarType is not a named member and can flag an
    /// unset field.
    /// </summary>
    public enum CalendarType
    {
        PupilBirthday = 1,
        News = 2,
        OwnMeeting = 3,
        Meeting = 4,
        Other = 5,
    }

    public enum TimetableType
    {
        Activity = 0,
        Lesson = 1,
        Workshop = 2,
        Meal = 3,

        // The app's names: Workshops and Subject for the kinds above; events, substitutions and
        // conferences have no number of their own yet.
        Workshops = Workshop,
        Subject = Lesson,
        Event = 4,
        Substitution = 5,
        Conference = 6,
    }

    /// <summary>
    /// The trailing comments name how each kind is shown; keep numbers stable, since stored
    /// messages keep the integer.
    /// </summary>
    public enum MessageType
    {
        Text = 0, //Text
        Photo = 1, //Image
        Video = 2,
        File = 3, //File

        // The app's names for the same kinds: a text message, images, video and media, files
        // and documents; None is a reply without a file, shown as text.
        Message = Text,
        None = Text,
        Image = Photo,
        Images = Photo,
        Videos = Video,
        Media = Video,
        Files = File,
        Document = File,
        Audio = 4,
    }

    /// <summary>
    /// Twelve is unused between PupilPayment and ParentNotification; skip it when adding members
    /// rather than reusing it for a new list.
    /// </summary>
    public enum CardListType
    {
        News = 1,
        Message = 2,
        Menu = 3,
        Timetable = 4,
        Pupil = 5,
        Class = 6,
        WorkshopTimetable = 7,
        PupilReport = 8,
        DisciplineEvaluation = 9,
        Calendar = 10,
        PupilPayment = 11,

        ParentNotification = 13,
        LoyaltyPoints = 14,
        Homework = 15,
        TeacherHomework = 16,
        TeacherTest = 17,
        UserTask = 18,
        Client = 19,
        DiaryRemark = 20,
        MyLibrary = 21,
        PupilPoint = 22,
        Events = 23,
        Note = 24,

        // The names the push notifications use for the lists above.
        Messages = Message,
        MealResignation = Menu,
        WorkshopHoursGroup = WorkshopTimetable,
        PupilEvaluationReport = DisciplineEvaluation,
        CalendarDay = Calendar,
        Loyalty = LoyaltyPoints,
        PupilLessonTask = Homework,
        UserTasks = UserTask,
        Library = MyLibrary,
    }

    public enum RecipientType
    {
        Administration = 0,
        Teacher = 1,
        PupilParents = 2,
        Administrator = 3,
        Pupil = 4,
    }

    public enum MarkTypeType
    {
        Twelve = 0,
        Number = 1,
        Values = 2,
        String = 3,

        // The names the mark editors use: a number typed in, or one picked from the values.
        Numeric = Number,
        Int = Number,
        Category = Values,
        Select = Values,
    }

    public enum LessonType
    {
        RegularLesson = 0,
        CourseLesson = 1,
        WorkshopLesson = 2,

        // The app's names for the same kinds: a class, subject or timetable lesson; a course or
        // online lesson; a workshop. Plan and exam lessons have no number of their own yet.
        Class = RegularLesson,
        Lesson = RegularLesson,
        Discipline = RegularLesson,
        Course = CourseLesson,
        Online = CourseLesson,
        Workshop = WorkshopLesson,
        Workshops = WorkshopLesson,
        Plan = 3,
        Exam = 4,
    }

    /// <summary>
    /// Ok is the highest value, not zero, so a default status reads as NotOk and never as success.
    /// </summary>
    public enum UserSaveResultStatus
    {
        NotOk = 0,
        EmailNotFound = 1,
        EmailOrCodeNotFound = 2,
        Ok = 3,

        // The names the sign-up and the external sign-in use for the statuses above.
        UserCouldBeAdded = Ok,
        UserWithTokenNotFound = EmailNotFound,
        EmailIsAlreadyInUse = EmailOrCodeNotFound,
        UserWithConflicts = NotOk,
    }

    public enum LoginType
    {
        Manual = 0,
        External = 1,
        ManualConnect = 2,

        // The names the app uses for the same values: a sign-in with identifier and password
        // (Normal, Teacher, Identifier) and one acting as a connected user.
        Normal = Manual,
        Teacher = Manual,
        Identifier = Manual,
        UserActingAsAnotherUser = ManualConnect,
    }

    public enum PhotoEditingType
    {
        All = 0,
        ExceptPupil = 1,
        None = 2,

        // The app's names: pupils and parents may edit (All), only parents (ExceptPupil), nobody.
        Allow = All,
        PupilAndParent = All,
        ForParentsOnly = ExceptPupil,
        NoEdit = None,
    }

    public enum PupilPaymentType
    {
        Income = 0,
        Outcome = 1,
    }

    public enum PresenceRewriteType
    {
        LessonMissingPresence = 0,
        RewriteAllLessonsPresence = 1,
        RewriteFutureLessonsPresence = 2,

        // Saves only the selected day's presence and rewrites no lesson.
        OnlySelected = 3,
    }

    /// <summary>
    /// These integers travel inside push payloads to installed clients; renumbering breaks older
    /// apps, so only append.
    /// </summary>
    public enum PushNotificationType
    {
        Message = 0,
        News = 1,
        Poll = 2,
        Meal = 3,
        Birthday = 4,
        PupilEvaluation = 5,
        Calendar = 6,
        TimetableChanged = 7,
        PupilReport = 8,
        PupilPayment = 9,
        Notification = 10,
        ChatMessage = 11,
        PresenceChanged = 12,
        Timetable = 13,
        LessonReplacement = 14,
        ClassMessage = 15,
        Meeting = 16,
        LoyaltyPoints = 17,
        Homework = 18,
        Library = 19,

        SchoolDocument = 20,
        TodoTask = 21,
        ParentNotificationCall = 22,

        // The names the notification settings use for the kinds above.
        UnreadMessage = Message,
        General = News,
        PollQuestion = Poll,
        CalendarEvent = Calendar,
        Report = PupilReport,
        InvoiceCreated = PupilPayment,
        Presence = PresenceChanged,
        LibraryItem = Library,
    }

    public enum NotificationDataType
    {
        ParentNotificationCall = 0,
    }

    /// <summary>
    /// Numbers group related rights and leave gaps; the licence rights sit at 104 and 108, apart
    /// from the regular range, and should stay there.
    /// </summary>
    public enum Right
    {
        ClassRoom = 1,
        Class = 2,
        Teacher = 3,
        User = 4,
        Schedule = 5,
        Discipline = 6,
        Pupil = 7,
        Parent = 8,
        TimetableClass = 9,
        TimetablePupil = 10,
        MealGroup = 11,

        Workshop = 12,
        Administration = 13,

        MenuOverview = 14,
        MenuEdit = 15,
        MenuPupilEdit = 16,

        TimetableItemView = 17,
        TimetableItemEdit = 18,

        Message = 19,
        DisciplineDiary = 20,
        PupilDiary = 21,
        Calendar = 22,

        Poll = 23,

        PupilMark = 24,
        WorkshopSelect = 25,

        PollTeacher = 26,
        PupilReportView = 27,
        PupilEvaluationView = 28,
        PupilPresenceView = 29,
        PupilPaymentView = 30,
        PollPupil = 31,
        PupilDaybook = 32,

        Chat = 33,

        TestPupil = 34,
        TestTeacher = 35,

        PupilCourse = 36,

        PupilLessonTask = 37,

        ClassWall = 38,
        ClassWallEdit = 39,

        MeetingEdit = 40,

        MenuTeacherEdit = 41,

        LoyaltyPoints = 42,

        AnonymousMessage = 43,

        PupilReportEdit = 44,

        LibraryView = 45,

        WorkshopPupilAdd = 46,

        PupilPointEdit = 47,
        MenuReadonlyView = 48,
        NewsSend = 49,
        AllowAllClasses = 50,
        ClassWallDelete = 51,

        ChangePassword = 52,
        StopDaysView = 53,

        TimetableLimitPupils = 54,

        // The names the screens use for the rights above.
        ClassRecordCreate = ClassWallEdit,
        ClassRecordDelete = ClassWallDelete,
        CourseRead = PupilCourse,
        CompletedWorkFullInformation = PupilCourse,
        CreateMeeting = MeetingEdit,
        EventsStatistics = StopDaysView,
        TakingTest = TestPupil,
        HomeworkTests = TestPupil,
        HomeworkView = TimetableItemView,
        TimetableLessonRead = TimetableItemView,
        ShowTimetableItem = TimetableItemView,
        TimetableEdit = TimetableItemEdit,
        TimetableLesson = TimetableItemEdit,
        RegisterTimetableItem = TimetableItemEdit,
        MenuEditParent = MenuPupilEdit,
        MenuEditStudent = MenuPupilEdit,
        MenuEditTeacher = MenuTeacherEdit,
        PupilPoints = PupilPointEdit,
        PupilReportAdd = PupilReportEdit,
        SendSchoolApp = NewsSend,
        ShowAnotherSendNotMenu = AnonymousMessage,
        ShowChangePasswordMenu = ChangePassword,
        ViewPupilScheduleList = TimetableItemView,
        EditPupilScheduleList = TimetableItemEdit,
        ViewCourses = TimetableItemView,
        SetCourse = TimetableItemEdit,

        /// <summary>
        /// The last digit of these licence rights matches LicenseType values 4 and 8
        /// (LearningMaterial, LearningMaterialProTest).
        /// </summary>
        LicenseLearningMaterial = 104,
        LicenseLearningMaterialPro = 108,
    }

    /// <summary>
    /// Values 6 to 8 are unused and Client is 9; zero is not a member, so an unset group stays
    /// distinguishable.
    /// </summary>
    public enum UserGroupType
    {
        SuperAdmin = 1,
        Teacher = 2,
        Parent = 3,
        Regular = 4,
        Pupil = 5,
        Client = 9,
        Assistant = 10,
        Carer = 11,
        Director = 12,
        Educator = 13,
        Employee = 14,
        ParentContact = 15,
        StudentApprove = 16,
        SupportWorker = 17,
        Tutor = 18,

        // The names the screens use for the groups above; Pupil3 and Pupil5 carry the numbers of
        // Parent and Pupil.
        Administrator = SuperAdmin,
        Student = Pupil,
        Pupil3 = Parent,
        Pupil5 = Pupil,
    }

    public enum LessonTestStatus
    {
        NotAvailable = 0,
        AvailableOpen = 1,
        AvailableNotOpen = 2,
        CompletedOpen = 3,
        CompletedNotOpen = 4,

        // The statuses the test lists name; which of the five above each one stands for is not
        // known, so they have numbers of their own.
        Available = 5,
        Future = 6,
        ReadyForReview = 7,
        Completed = 8,
        Reviewed = 9,
        Test = 10,
        Warned = 11,
        Graded = 12,
        New = 13,
        InProgress = 14,
        Waiting = 15,
        NotCheckedFilled = 16,
        Late = 17,
    }

    /// <summary>
    /// Starts at 1, so zero means no status was set.
    /// </summary>
    public enum UserStatus
    {
        OK = 1,
        CodeNotFound = 2,
        EmailExists = 3,
        CannotTransfer = 4,

        // The name the sign-up uses for OK.
        Correct = OK,
    }

    public enum ClassMessageStatus
    {
        NotPublished = 0,
        Published = 1,

        // A published message counts as sent.
        Sent = Published,
    }

    public enum ClassPupilGetType
    {
        Regular = 0,
        ClassWall = 1,
        ClassAndTimetable = 2,
        All = 3,
        SelectedPupil = 4,
        Parent = 5,
        WithPupils = 6,

        // The names the pupil lists use for the kinds above.
        Default = Regular,
        Teacher = ClassWall,
        Both = ClassAndTimetable,
    }

    /// <summary>
    /// Each member appears to have an AppPageType counterpart ten higher for the first entries
    /// (News 1 and 11), but the offsets drift later on, so map by name, not arithmetic.
    /// </summary>
    public enum AppMenuType
    {
        News = 1,
        Timetable = 2,
        Daybook = 3,
        Diaries = 4,
        PupilDiary = 5,
        Presence = 6,
        Promotion = 7,
        Reports = 8,
        Evaluation = 9,
        Workshops = 10,
        Menu = 11,
        Class = 12,
        Teachers = 13,
        Calendar = 14,
        Poll = 15,
        Payment = 16,
        Message = 17,
        Chat = 18,
        Test = 19,
        Course = 20,
        LessonTasks = 21,
        LoyaltyPoints = 22,
        TeacherHomeworks = 23,
        ElectronicLibrary = 24,
        MenuPoster = 25,
        ParentNotifications = 26,
        WorkshopForClass = 27,
        UserTasks = 28,
        PupilPresence = 29,
        Library = 30,
        MyLibrary = 31,
        BorrowedLibrary = 32,
        ImportantNews = 33,
        SchoolService = 34,
        ParentCourseView = 35,
        TeachersMessage = 36,
    }

    public enum MessageStatus
    {
        NotSent = 0,
        Sent = 1,
        Received = 2,

        // The names the message and chat screens use for the same states.
        Send = Sent,
        Read = Received,
        Seen = Received,
        Viewed = Received,
    }

    /// <summary>
    /// None is zero, so an unset licence field reads as no licence.
    /// </summary>
    public enum LicenseType
    {
        None = 0,
        Mobile = 1,
        AdminBasic = 2,
        AdminPro = 3,
        LearningMaterial = 4,
        ClientBasic = 5,
        ClientPro = 6,
        Payment = 7,
        LearningMaterialProTest = 8,
        PaymentPro = 9,
        LearningMaterialProIndividual = 10,
        BinotelIPTelephony = 11,
        AdminFull = 12,
        Loyalty = 13,
        Poster = 14,
        STVideoConference = 15,
        Management = 16,

        // The name the notification settings use for the payment licence.
        Fees = Payment,
    }

    public enum TeacherFillingLessonsType
    {
        TopicPresence = 0,
        TopicPresenceHomeWork = 1
    }

    public enum DiaryDataClassLessonType
    {
        ClassLesson = 0,
        ClassGroupLesson = 1,
        ClassCourseLesson = 2,

        // The names the diary list uses for the same kinds.
        ClassLessonTimetable = ClassLesson,
        ClassGroupLessonTimetable = ClassGroupLesson,
        ClassCourseTimetable = ClassCourseLesson,
    }

    /// <summary>
    /// Members are ordered by progress; comparisons such as "at least Available" rely on this
    /// order.
    /// </summary>
    public enum LessonTaskDetailStatus
    {
        NotAvailable = 0,
        Available = 1,
        Awaiting = 2,
        Done = 3,
    }

    /// <summary>
    /// Accepted follows Done, so ordering by value gives the task workflow from start to
    /// acceptance.
    /// </summary>
    public enum MobileUserTaskStatus
    {
        NotStarted = 0,
        InProgress = 1,
        Done = 2,
        Accepted = 3,

        // The names the task screens use: None (Incative) is accepted, then begun (InProcess) and
        // finished (Completed); the task list calls the accepted step New.
        None = NotStarted,
        Incative = NotStarted,
        New = Accepted,
        InProcess = InProgress,
        Completed = Done,
    }

    public enum MobileUserTaskPriority
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }

    public enum CustomDataType
    {
        Day = 0,
        MessageGroupFromID = 1,
        MessageGroupToID = 2,
    }

    public enum HomeworkStatus
    {
        NotReviewed = 0,
        Reviewed = 1,

        // A reviewed homework is done and marked.
        Done = Reviewed,
        Marked = Reviewed,
    }

    public enum RatingType
    {
        Lesson = 0,
        Workshop = 1,
        LessonDiary = 2,
        Workshops = Workshop,
    }

    public enum LibraryResourceStatus
    {
        Available = 0,
        Borrowed = 1,
        AwaitingConfirmation = 2,

        // The names my library uses for the same states.
        Taken = Borrowed,
        Awaiting = AwaitingConfirmation,
    }

    public enum ReportTypeType
    {
        ReportType = 0,
        LessonComment = 1,
        LessonAbsence = 2,
        LessonLateness = 3,
    }

    public enum QRCodeType
    {
        None = 0,
        LibraryResource = 1,
    }

    public enum QRCodeReturnAction
    {
        None = 0,
        LibraryResourceTake = 1,
        LibraryResourceReturn = 2,
        LibraryResourceConfirm = 3,
        LibrarianTake = 4,
        LibrarianReturnAndConfirm = 5,
        MyLibraryDisplay = 6,

        // The names the profile's QR scan uses for the actions above.
        MyLibraryTake = LibraryResourceTake,
        MyLibraryReturn = LibraryResourceReturn,
        BorrowedResourcesConfirm = LibraryResourceConfirm,
        BorrowedResourcesReturn = LibrarianReturnAndConfirm,
    }

    public enum SchoolServiceSelectionType
    {
        One = 0,
        Multiple = 1,
    }

    /// <summary>
    /// None is zero so a missing reaction needs no extra flag; the other values run from negative
    /// to positive.
    /// </summary>
    public enum NewsReaction
    {
        None = 0,
        Negative = 1,
        Neutral = 2,
        Positive = 3,
        WellDone = 4,
        Appreciation = 5,
        Congratulation = 6,
    }

    public enum VideoConferenceType
    {
        Custom = 0,
        MivaVik = 1,
    }

    /// <summary>
    /// Starts at 1, so a default value means no icon.
    /// </summary>
    public enum CardStatusMessageIconType
    {
        Calendar = 1,
        Class = 2
    }
}
