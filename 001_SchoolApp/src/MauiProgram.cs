using CommunityToolkit.Maui;

using SchoolApp.Base.Controls;
using SchoolApp.Base.DownloadService;
using SchoolApp.Base.Effects;
using SchoolApp.Base.Localization;
using SchoolApp.Base.MediaHandlers.Photo;
using SchoolApp.Base.PushNotifications;
using SchoolApp.Base.PushNotifications.Messages;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Services;
using SchoolApp.Base.Session;
using SchoolApp.Pages.Calendar;
using SchoolApp.Pages.Chat;
using SchoolApp.Pages.Course;
using SchoolApp.Pages.Diaries;
using SchoolApp.Pages.ElectronicLibrary;
using SchoolApp.Pages.Library;
using SchoolApp.Pages.Lessons;
using SchoolApp.Pages.Loyalty;
using SchoolApp.Pages.Meals;
using SchoolApp.Pages.Menu;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.News;
using SchoolApp.Pages.PupilDaybook;
using SchoolApp.Pages.PupilPayment;
using SchoolApp.Pages.PupilPayment2;
using SchoolApp.Pages.PupilPoint;
using SchoolApp.Pages.PupilPresence;
using SchoolApp.Pages.PupilReport;
using SchoolApp.Pages.Pupils;
using SchoolApp.Pages.Users;
using SchoolApp.Pages.Polls;
using SchoolApp.Pages.SchoolServices;
using SchoolApp.Pages.Teachers;
using SchoolApp.Pages.UserTasks;
using SchoolApp.Platforms.Services;
using SchoolApp.RestService;
using SchoolApp.ViewModels.Chat;
using SchoolApp.ViewModels.Course;
using SchoolApp.ViewModels.Diaries;
using SchoolApp.ViewModels.ElectronicLibrary;
using SchoolApp.ViewModels.Library;
using SchoolApp.ViewModels.Lessons;
using SchoolApp.ViewModels.Loyalty;
using SchoolApp.ViewModels.Meals;
using SchoolApp.ViewModels.Menu;
using SchoolApp.ViewModels.Messages;
using SchoolApp.ViewModels.News;
using SchoolApp.ViewModels.PupilDaybook;
using SchoolApp.ViewModels.PupilPayment;
using SchoolApp.ViewModels.PupilPayment2;
using SchoolApp.ViewModels.PupilPoint;
using SchoolApp.ViewModels.PupilPresence;
using SchoolApp.ViewModels.PupilReport;
using SchoolApp.Base.Page.Editors;
using SchoolApp.Pages.Pupils;
using SchoolApp.ViewModels.Page.Editors;
using SchoolApp.ViewModels.Pupils;
using SchoolApp.ViewModels.Calendar;
using SchoolApp.ViewModels.Polls;
using SchoolApp.ViewModels.SchoolServices;
using SchoolApp.ViewModels.Teachers;
using SchoolApp.ViewModels.UserTasks;
using SchoolApp.ViewModels.Users;
using ZXing.Net.Maui.Controls;
using SchoolApp.Base.Helpers;
using LocalizationService = SchoolApp.Platforms.Services.LocalizationService;
using TextMeterService = SchoolApp.Platforms.Services.TextMeterService;
using Syncfusion.Maui.Core.Hosting;
using Syncfusion.Licensing;
using Sentry;
using Sentry.Maui;
using Mopups;

namespace SchoolApp;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureSyncfusionCore()
			.ConfigureMopups()
			.UseBarcodeReader()
			// The code names no DSN, so error reporting stays switched off.
			.UseSentry(options => options.Dsn = string.Empty)
			.RegisterServices()
			.RegisterViewModels()
			.RegisterViews();

		var app = builder.Build();
		// Before App is created: its constructor already resolves services through ServiceHelper.
		ServiceHelper.Initialize(app.Services);
		return app;
	}

	public static MauiAppBuilder RegisterServices(this MauiAppBuilder mauiAppBuilder)
	{
		mauiAppBuilder.Services.AddSingleton<IFileService, FileService>();
		mauiAppBuilder.Services.AddSingleton<IClassRoomService, ClassRoomService>();
		mauiAppBuilder.Services.AddSingleton<ISecurityService, SecurityService>();
		mauiAppBuilder.Services.AddSingleton<IGeneralService, GeneralService>();
		mauiAppBuilder.Services.AddSingleton<IInitService, InitService>();
		mauiAppBuilder.Services.AddSingleton<IUserService, UserService>();
		mauiAppBuilder.Services.AddSingleton<IUserTaskService, UserTaskService>();
		mauiAppBuilder.Services.AddSingleton<IClassService, ClassService>();
		mauiAppBuilder.Services.AddSingleton<ITeacherService, TeacherService>();
		mauiAppBuilder.Services.AddSingleton<IDisciplineService, DisciplineService>();
		mauiAppBuilder.Services.AddSingleton<IPupilService, PupilService>();

		mauiAppBuilder.Services.AddSingleton<ITimetableService, TimetableService>();
		mauiAppBuilder.Services.AddSingleton<ITimetableItemService, TimetableItemService>();

		mauiAppBuilder.Services.AddSingleton<IMealService, MealService>();
		mauiAppBuilder.Services.AddSingleton<IMenuService, MenuService>();

		mauiAppBuilder.Services.AddSingleton<IWorkshopService, WorkshopService>();
		mauiAppBuilder.Services.AddSingleton<IWorkshopTimetableService, WorkshopTimetableService>();
		mauiAppBuilder.Services.AddSingleton<IParentService, ParentService>();
		mauiAppBuilder.Services.AddSingleton<INewsService, NewsService>();
		mauiAppBuilder.Services.AddSingleton<IMessageService, MessageService>();

		mauiAppBuilder.Services.AddSingleton<IDiaryService, DiaryService>();
		mauiAppBuilder.Services.AddSingleton<IPollService, PollService>();
		mauiAppBuilder.Services.AddSingleton<ICalendarService, CalendarService>();
		mauiAppBuilder.Services.AddSingleton<IPupilReportService, PupilReportService>();

		mauiAppBuilder.Services.AddSingleton<IPupilPointService, PupilPointService>();

		mauiAppBuilder.Services.AddSingleton<IPupilPresence2Service, PupilPresence2Service>();
		mauiAppBuilder.Services.AddSingleton<IPupilPaymentService, PupilPaymentService>();

		mauiAppBuilder.Services.AddSingleton<IPupilPayment2Service, PupilPayment2Service>();

		mauiAppBuilder.Services.AddSingleton<IAppService, AppService>();
		mauiAppBuilder.Services.AddSingleton<IPupilDaybookService, PupilDaybookService>();


		mauiAppBuilder.Services.AddSingleton<IChatService, ChatService>();
		mauiAppBuilder.Services.AddSingleton<IClassCourseService, ClassCourseService>();
		mauiAppBuilder.Services.AddSingleton<IClassMessageService, ClassMessageService>();

		mauiAppBuilder.Services.AddSingleton<IElectronicLibraryService, ElectronicLibraryService>();
		mauiAppBuilder.Services.AddSingleton<ILibraryService, LibraryService>();
		mauiAppBuilder.Services.AddSingleton<IScanService, ScanService>();
		mauiAppBuilder.Services.AddSingleton<ISchoolServiceService, SchoolServiceService>();

		mauiAppBuilder.Services.AddSingleton<ICourceServise, CourceServise>();

		mauiAppBuilder.Services.AddSingleton<IRestServiceClient, RestServiceClient>();
		mauiAppBuilder.Services.AddSingleton<ISession, Session>();
		mauiAppBuilder.Services.AddSingleton<IPushNotificationsService, PushNotificationsService>();
		mauiAppBuilder.Services.AddSingleton<IPushNotificationMessageFactory, PushNotificationMessageFactory>();
		mauiAppBuilder.Services.AddSingleton<IDownloadService, DownloadService>();
		mauiAppBuilder.Services.AddSingleton<ITimeZoneService, TimeZoneService>();
		mauiAppBuilder.Services.AddSingleton<ILocalizationService, LocalizationService>();

		mauiAppBuilder.Services.AddSingleton<Akavache.IFilesystemProvider, Akavache.AndroidFilesystemProvider>();

#if __IOS__
        mauiAppBuilder.Services.AddSingleton<SchoolApp.Base.MediaHandlers.Video.IVideoHandler, SchoolApp.Base.MediaHandlers.Video.PluginVideoHandler>();
#elif __ANDROID__
#else
        mauiAppBuilder.Services.AddSingleton<SchoolApp.Base.MediaHandlers.Video.IVideoHandler, Base.MediaHandlers.Video.ManagedBridgeVideoHandler>();
#endif

		mauiAppBuilder.Services.AddSingleton<IPhotoHandler, MediaPickerPhotoHandler>();

		mauiAppBuilder.Services.AddSingleton<ITextMeterService, TextMeterService>();
		mauiAppBuilder.Services.AddSingleton<IImageCompressionService, ImageCompressionService>();
		mauiAppBuilder.Services.AddSingleton<IPropertiesDeserializerService, PropertiesDeserializerService>();

		return mauiAppBuilder;
    }

	public static MauiAppBuilder RegisterViewModels(this MauiAppBuilder mauiAppBuilder)
	{
		mauiAppBuilder.Services.AddTransient<ConnectUsersViewModel>();
		mauiAppBuilder.Services.AddTransient<NewsListViewModel>();
		mauiAppBuilder.Services.AddTransient<NewsSendViewModel>();
		mauiAppBuilder.Services.AddTransient<NewsViewModel>();
		mauiAppBuilder.Services.AddTransient<MessageMainListViewModel>();
		mauiAppBuilder.Services.AddTransient<MessageListViewModel>();
		mauiAppBuilder.Services.AddTransient<ChatListViewModel>();
		mauiAppBuilder.Services.AddTransient<ChatViewModel>();
		mauiAppBuilder.Services.AddTransient<CalendarViewModel>();
		mauiAppBuilder.Services.AddTransient<MenuPupilOverviewViewModel>();
		mauiAppBuilder.Services.AddTransient<DisciplineDiaryListViewModel>();
		mauiAppBuilder.Services.AddTransient<ElectronicLibraryViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilPresenceEditViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilPointListViewModel>();
		mauiAppBuilder.Services.AddTransient<UserTaskListViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilClassViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilProfileViewModel>();
		mauiAppBuilder.Services.AddTransient<TeacherListViewModel>();
		mauiAppBuilder.Services.AddTransient<TimetableItemViewModel>();
		mauiAppBuilder.Services.AddTransient<TimetableItemEditViewModel>();
		mauiAppBuilder.Services.AddTransient<SelectWorkshopPupilViewModel>();
		mauiAppBuilder.Services.AddTransient<LessonHomeworkAnswerViewModel>();
		mauiAppBuilder.Services.AddTransient<TeacherProfileViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilDaybookViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilDiaryListViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilReportListViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilReportViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilMarkListViewModel>();
		mauiAppBuilder.Services.AddTransient<UserChangePasswordViewModel>();
		mauiAppBuilder.Services.AddTransient<UserForgotPasswordViewModel>();
		mauiAppBuilder.Services.AddTransient<UserSignInViewModel>();
		mauiAppBuilder.Services.AddTransient<ClassWallWebViewModel>();
		mauiAppBuilder.Services.AddTransient<ClassWallViewModel>();
		mauiAppBuilder.Services.AddTransient<PollListViewModel>();
		mauiAppBuilder.Services.AddTransient<PollPupilListViewModel>();
		mauiAppBuilder.Services.AddTransient<PollTeacherListViewModel>();
		mauiAppBuilder.Services.AddTransient<ResourceInfoViewModel>();
		mauiAppBuilder.Services.AddTransient<SchoolServiceViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilLessonTaskViewModel>();
		mauiAppBuilder.Services.AddTransient<LoyaltyPointsViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilPaymentBalanceListViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilPaymentViewModel>();
		mauiAppBuilder.Services.AddTransient<DisciplineClassDiaryEditViewModel>();
		mauiAppBuilder.Services.AddTransient<FileEditorViewModel>();
		mauiAppBuilder.Services.AddTransient<MenuPupilEditViewModel>();
		mauiAppBuilder.Services.AddTransient<MealCatalogViewModel>();
		mauiAppBuilder.Services.AddTransient<PhotoEditorViewModel>();
		mauiAppBuilder.Services.AddTransient<TeacherHomeworkListViewModel>();
		mauiAppBuilder.Services.AddTransient<TeacherTestListViewModel>();
		mauiAppBuilder.Services.AddTransient<MenuPosterPupilOverviewViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilPresenceViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilEvaluationListViewModel>();
		mauiAppBuilder.Services.AddTransient<SchoolServiceListViewModel>();
		mauiAppBuilder.Services.AddTransient<ProgressCertificateViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilTestListViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilCourseListViewModel>();
		mauiAppBuilder.Services.AddTransient<SchoolApp.ViewModels.Workshops.WorkshopClassViewModel>();
		mauiAppBuilder.Services.AddTransient<SchoolApp.ViewModels.Workshops.WorkshopTimeTableViewModel>();
		mauiAppBuilder.Services.AddTransient<UserNotificationViewModel>();
		mauiAppBuilder.Services.AddTransient<NotificationMessagesViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilPaymentBalanceViewModel>();
		mauiAppBuilder.Services.AddTransient<PupilCourseViewModel>();
		mauiAppBuilder.Services.AddTransient<VideoEditorViewModel>();
		mauiAppBuilder.Services.AddTransient<MenuClassDayOverviewViewModel>();

		return mauiAppBuilder;
	}

	public static MauiAppBuilder RegisterViews(this MauiAppBuilder mauiAppBuilder)
	{
		mauiAppBuilder.Services.AddTransient<ConnectUsersPage>();
		mauiAppBuilder.Services.AddTransient<NewsListPage>();
		mauiAppBuilder.Services.AddTransient<NewsSendPage>();
		mauiAppBuilder.Services.AddTransient<NewsPage>();
		mauiAppBuilder.Services.AddTransient<MessageMainListPage>();
		mauiAppBuilder.Services.AddTransient<MessageListPage>();
		mauiAppBuilder.Services.AddTransient<ChatListPage>();
		mauiAppBuilder.Services.AddTransient<ChatPage>();
		mauiAppBuilder.Services.AddTransient<CalendarPage>();
		mauiAppBuilder.Services.AddTransient<MenuPupilOverviewPage>();
		mauiAppBuilder.Services.AddTransient<DisciplineDiaryListPage>();
		mauiAppBuilder.Services.AddTransient<ElectronicLibraryPage>();
		mauiAppBuilder.Services.AddTransient<PupilPresenceEditPage>();
		mauiAppBuilder.Services.AddTransient<PupilPointListPage>();
		mauiAppBuilder.Services.AddTransient<UserTaskListPage>();
		mauiAppBuilder.Services.AddTransient<PupilClassPage>();
		mauiAppBuilder.Services.AddTransient<PupilProfilePage>();
		mauiAppBuilder.Services.AddTransient<TeacherListPage>();
		mauiAppBuilder.Services.AddTransient<TeacherProfilePage>();
		mauiAppBuilder.Services.AddTransient<TimetableItemPage>();
		mauiAppBuilder.Services.AddTransient<TimetableItemEditPage>();
		mauiAppBuilder.Services.AddTransient<SelectWorkshopPupilPage>();
		mauiAppBuilder.Services.AddTransient<LessonHomeworkAnswerPage>();
		mauiAppBuilder.Services.AddTransient<PupilDaybookPage>();
		mauiAppBuilder.Services.AddTransient<PupilDiaryListPage>();
		mauiAppBuilder.Services.AddTransient<PupilReportListPage>();
		mauiAppBuilder.Services.AddTransient<PupilReportPage>();
		mauiAppBuilder.Services.AddTransient<PupilMarkListPage>();
		mauiAppBuilder.Services.AddTransient<UserChangePasswordPage>();
		mauiAppBuilder.Services.AddTransient<UserForgotPasswordPage>();
		mauiAppBuilder.Services.AddTransient<UserSignInPage>();
		mauiAppBuilder.Services.AddTransient<ClassWallWebPage>();
		mauiAppBuilder.Services.AddTransient<ClassWallPage>();
		mauiAppBuilder.Services.AddTransient<PollListPage>();
		mauiAppBuilder.Services.AddTransient<PollPupilListPage>();
		mauiAppBuilder.Services.AddTransient<PollTeacherListPage>();
		mauiAppBuilder.Services.AddTransient<ResourceInfoPage>();
		mauiAppBuilder.Services.AddTransient<SchoolServicePage>();
		mauiAppBuilder.Services.AddTransient<PupilLessonTaskPage>();
		mauiAppBuilder.Services.AddTransient<LoyaltyPointsPage>();
		mauiAppBuilder.Services.AddTransient<PupilPaymentBalanceListPage>();
		mauiAppBuilder.Services.AddTransient<PupilPaymentPage>();
		mauiAppBuilder.Services.AddTransient<DisciplineClassDiaryEditPage>();
		mauiAppBuilder.Services.AddTransient<FileEditorPage>();
		mauiAppBuilder.Services.AddTransient<MenuPupilEditPage>();
		mauiAppBuilder.Services.AddTransient<MealCatalogPage>();
		mauiAppBuilder.Services.AddTransient<PhotoEditorPage>();
		mauiAppBuilder.Services.AddTransient<TeacherHomeworkListPage>();
		mauiAppBuilder.Services.AddTransient<TeacherTestListPage>();
		mauiAppBuilder.Services.AddTransient<MenuPupilPosterOverviewPage>();
		mauiAppBuilder.Services.AddTransient<PupilPresencePage>();
		mauiAppBuilder.Services.AddTransient<PupilEvaluationListPage>();
		mauiAppBuilder.Services.AddTransient<SchoolServiceListPage>();
		mauiAppBuilder.Services.AddTransient<ProgressCertificatePage>();
		mauiAppBuilder.Services.AddTransient<PupilTestListPage>();
		mauiAppBuilder.Services.AddTransient<PupilCourseListPage>();
		mauiAppBuilder.Services.AddTransient<SchoolApp.Pages.Workshops.WorkshopClassPage>();
		mauiAppBuilder.Services.AddTransient<SchoolApp.Pages.Workshops.WorkshopTimeTablePage>();
		mauiAppBuilder.Services.AddTransient<UserNotificationPage>();
		mauiAppBuilder.Services.AddTransient<NotificationMessagesPage>();
		mauiAppBuilder.Services.AddTransient<PupilPaymentBalancePage>();
		mauiAppBuilder.Services.AddTransient<PupilCoursePage>();
		mauiAppBuilder.Services.AddTransient<VideoEditorPage>();
		mauiAppBuilder.Services.AddTransient<MenuClassDayOverviewPage>();

		return mauiAppBuilder;
	}
}
