namespace SchoolApp.Shared.Models.App.Page
{
    /// <summary>
    /// Zero is the common page shared by all users; only Pupil and Teacher have their own widget
    /// pages. CalendarWidget marks a calendar-widget page, which fetches for the supervised pupils.
    /// </summary>
    public enum WidgetPageType
    {
        //Common
        None = 0,

        //User
        Pupil = 1,
        Teacher = 2,

        //Calendar widget page
        CalendarWidget = 3
    }

    /// <summary>
    /// Values 0 to 3 are system pages and application menus start at 11, leaving 4 to 10 free for
    /// more system pages. Menu pages are stored by number, so new ones go at the end.
    /// </summary>
    public enum AppPageType
    {
        WidgetPage = 0,
        ProfilePage = 1,
        PupilCalendarWidgetPage = 2,
        TeacherCalendarWidgetPage = 3,

        //Application Menus
        News = 11,
        Timetable = 12,
        Daybook = 13,
        Diaries = 14,
        PupilDiary = 15,
        Presence = 16,
        Promotion = 17,
        Reports = 18,
        Evaluation = 19,
        Workshops = 20,
        Menu = 21,
        Class = 22,
        Teachers = 23,
        Calendar = 24,
        PollPupil = 25,
        PollParent = 26,
        PollTeacher = 27,
        Payment = 28,
        Message = 29,
        Chat = 30,
        TestPupil = 31,
        TestTeacher = 32,
        Course = 33,
        LessonTasks = 34,
        ClassWall = 35,
        LoyaltyPoints = 36,
        TeacherHomeworks = 37,
        ElectronicLibrary = 38,
        MenuPoster = 39,
        PupilPoints = 40,
        WorkshopForClass = 41,
        UserTasks = 42,
        PupilPresence = 43,
        /// <summary>
        /// This page shows an external address instead of a built-in screen; it has no AppMenuType
        /// counterpart.
        /// </summary>
        WebUrl = 44,
        Library = 45,
        MyLibrary = 46,
        BorrowedLibrary = 47,
        ImportantNews = 48,
        SchoolService = 49,
        ParentCourseView = 50,
        ParentNotifications = 51,

        //Names the app uses for the same pages (same values, so the server's numbers read alike)
        Widget = WidgetPage,
        Profile = ProfilePage,
        CalendarWidget = PupilCalendarWidgetPage,
        StudyDiary = PupilDiary,
        DisciplineDiary = Diaries,
        StudentMark = Promotion,
        Report = Reports,
        Meal = Menu,
        ClassPupil = Class,
        Teacher = Teachers,
        Poll = PollParent,
        MessageInApp = Message,
        ChatUserList = Chat,
        Test = TestPupil,
        TestManage = TestTeacher,
        CourseList = Course,
        HomeLessons = LessonTasks,
        Loyalty = LoyaltyPoints,
        TeacherHomework = TeacherHomeworks,
        Point = PupilPoints,
        WorkshopPreview = WorkshopForClass,
        UserTask = UserTasks,
        AdvancedPresence = PupilPresence,
        Browser = WebUrl,
        LibraryResourceInformation = Library,
        LibraryMyList = MyLibrary,
        LibraryLoanList = BorrowedLibrary,
        PublicInformation = ImportantNews,
        ConcessionFood = SchoolService,
        ExtracurricularsParent = ParentCourseView,
        ListConfig = Timetable,
        PupilPaymentWidget = Payment,
    }

    /// <summary>
    /// Order is top to bottom on the page, so sorting by value gives the layout order.
    /// </summary>
    public enum WidgetPlacement
    {
        Header = 0,
        SubHeader = 1,
        Body = 2,

        // The name the calendar widget page uses for Body.
        WidgetPlacementBody = Body,
    }

    /// <summary>
    /// Each value is one less than the number of cells in the row, so cells = value + 1, for
    /// example ThreeCells = 2 gives three cells.
    /// </summary>
    public enum ButtonWidgetRowType
    {
        OneCell = 0,
        TwoCells = 1,
        ThreeCells = 2,

        // The names the buttons widget uses for the rows above.
        Type1 = OneCell,
        Type2 = TwoCells,
        Type3 = ThreeCells,
    }
}
