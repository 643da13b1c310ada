using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel;

using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Shared.Models.App.Page;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;

namespace SchoolApp.Base.Session
{
    public class Session:ISession
    {
        /// <summary>
        /// Cache key of the chosen school (SchoolData).
        /// </summary>
        public static readonly string SCHOOL_KEY = "SchoolAppSchool";

        /// <summary>
        /// Message sent with a NotificationModel for each page type after the counts are fetched.
        /// </summary>
        public static readonly string NOTIFICATION_NUMBER = "NotificationNumber";

        /// <summary>
        /// Message sent with a Period when the server gives a new timetable period.
        /// </summary>
        public static readonly string TIMETABLE_PERIOD = "TimetablePeriod";

        /// <summary>
        /// Seconds a toast stays on screen.
        /// </summary>
        public static readonly int USERDIALOGS_TOAST_DURATION = 3;

        /// <summary>
        /// Starts with fresh sub-sessions so none of them is null before Initialize runs.
        /// </summary>
        public Session()
        {
            this.Clear();
        }

        public bool IsExternalToolOpened { get; set; }

        public SchoolSession School { get; set; }

        public OneSignalSession OneSignal { get; set; }

        public SchoolDataModel SchoolDataModel { get; set; }

        /// <summary>
        /// Replaces the sub-sessions with new empty ones, dropping the settings and counts in
        /// memory; stored login data is not touched.
        /// </summary>
        public void Clear()
        {
            School = new SchoolSession();
            OneSignal = new OneSignalSession();
        }

        /// <summary>
        /// Gives the school default settings until the signed-in user's settings arrive.
        /// </summary>
        public Task Initialize()
        {
            // Defaults: the timetable ends on day 5, and marks step by 0.5, e.g. 4, 4.5, 5.
            if (this.School.SchoolSettings == null)
            {
                this.School.Init(new SchoolSettings());
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the school's data (style and app configuration) for SchoolHelper.SchoolId. With
        /// initialize true a cached copy may be used instead of a fresh fetch.
        /// </summary>
        public async Task InitializeSchool(bool initialize = true)
        {
            if (SchoolHelper.SchoolId == null)
            {
                return;
            }

            var appService = ServiceHelper.GetService<IAppService>();
            var schoolDataModel = SchoolHelper.IsBranded
                ? await appService.GetAppData(SchoolHelper.AppId, SchoolHelper.SchoolId.Value, initialize)
                : await appService.GetSchoolData(SchoolHelper.SchoolId.Value, initialize);

            // A failed fetch keeps the data already loaded.
            if (schoolDataModel != null)
            {
                SchoolDataModel = schoolDataModel;
            }
        }

        /// <summary>
        /// Fetches the user's counts, periods and urgent message, keeps them in School and sends
        /// NOTIFICATION_NUMBER for each page type with a count, and TIMETABLE_PERIOD.
        /// </summary>
        public async Task UpdateNotificationNumbers(bool fetchDayLimits = false, ConnectionMissingAction action = ConnectionMissingAction.InternetConnectionPage, bool showUrgentMessage = false)
        {
            var result = await ServiceHelper.GetService<IGeneralService>().GetUserGeneralInfo(fetchDayLimits, action);
            var info = result?.Content;
            if (info == null)
            {
                return;
            }

            School.UrgentMessage = info.UrgentMessage;
            School.NumberOfNotViewedPupilPayments = info.NumberOfNotViewedPupilPayments;
            School.Licenses = info.Licenses;

            // Periods come only when day limits are asked for; a missing one keeps the last.
            if (info.TimetablePeriod != null)
            {
                School.TimetablePeriod = info.TimetablePeriod;
                MessagingCenter.Send(new Period { StartDate = info.TimetablePeriod.Item1, EndDate = info.TimetablePeriod.Item2 }, TIMETABLE_PERIOD);
            }

            if (info.MenuPeriod != null)
            {
                School.MenuPeriod = info.MenuPeriod;
            }

            var numbers = new Dictionary<AppPageType, int>
            {
                { AppPageType.News, info.NumberOfUnreadNews },
                { AppPageType.Message, info.NumberOfUnreadMessages },
                { AppPageType.Chat, info.NumberOfUnreadChatMessages },
                { AppPageType.ClassWall, info.NumberOfUnreadClassMessages },
                { AppPageType.PollPupil, info.NumberOfNotCompletedPolls },
                { AppPageType.PollParent, info.NumberOfNotCompletedPolls },
                { AppPageType.PollTeacher, info.NumberOfNotCompletedPolls },
                { AppPageType.Payment, info.NumberOfNotViewedPupilPayments },
                { AppPageType.SchoolService, info.NumberOfNotViewedSchoolServices },
            };

            foreach (var number in numbers)
            {
                MessagingCenter.Send(new NotificationModel { AppPageType = number.Key, Number = number.Value }, NOTIFICATION_NUMBER);
            }

            if (showUrgentMessage && !String.IsNullOrEmpty(info.UrgentMessage))
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel(string.Empty, info.UrgentMessage, false)));
                });
            }
        }
    }
}
