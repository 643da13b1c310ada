using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core;

namespace SchoolApp.Pages.Course;

public partial class PupilCoursePage : Base.Page.BasePage
{
	/// <summary>
	/// Handlers are attached on every construction and never detached, so each new PupilCoursePage
	/// adds another pair of OneSignal listeners.
	/// </summary>
	public PupilCoursePage()
	{
        OneSignal.Notifications.WillDisplay += (sender, e) =>
        {
            // PreventDefault suppresses the system banner while this page is alive; a matching
            // course message only refreshes the list.
            e.PreventDefault();

            NotificationResponse responseNotification = (NotificationResponse)Settings.GetSetting(Constants.SettingsKeys.NotificationResponse);
            // Only "SchoolApp" notifications whose Details timestamp is under 13 hours old
            // refresh. School and pupil are matched against the stored response setting, not the
            // incoming notification.
            if(e.Notification.Title == "SchoolApp" && (DateTime.Now.ToUniversalTime() - DateTime.Parse(e.Notification.AdditionalData["Details"].ToString())).TotalHours < 13 && responseNotification.Notification.AdditionalData["MessageType"].ToString() == "Course" && (responseNotification.Notification.AdditionalData["SchoolId"].ToString() == Settings.SchoolId.ToString() && responseNotification.Notification.AdditionalData["StudentId"].ToString() == Settings.PupilId.ToString()))
            {
                LoadData(true);
            }
        };
        OneSignal.Notifications.Clicked += (sender, e) =>
        {
            NotificationResponse responseNotification = (NotificationResponse)Settings.GetSetting(Constants.SettingsKeys.NotificationResponse);
            // Opening additionally requires a "PupilCoursePage" preference key to exist.
            if (e.Notification.Title == "SchoolApp" && (DateTime.Now.ToUniversalTime() - DateTime.Parse(e.Notification.AdditionalData["Details"].ToString())).TotalHours < 13 && responseNotification.Notification.AdditionalData["MessageType"].ToString() == "Course" && (responseNotification.Notification.AdditionalData["SchoolId"].ToString() == Settings.SchoolId.ToString() && responseNotification.Notification.AdditionalData["StudentId"].ToString() == Settings.PupilId.ToString()) && Preferences.ContainsKey("PupilCoursePage"))
            {
                Add(new BasePage.PageBase(new PupilCoursePage()));
            }
        };
        InitializeComponent();
	}
}
