/*
 * Shows and saves a user's push-notification preferences. Each time the view appears, it builds a
 * fresh list of toggles from the school's licenses in the session and the current user's saved
 * notification types, plus one entry for email notifications. OnSave turns the toggled entries
 * back into a list of types and an email flag and sends both to the user service. The cached
 * current user changes only when the server returns true. Navigation goes back in either case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SchoolApp.Base.ViewModels;
using Microsoft.Maui.Controls;
using SchoolApp.Base;
using System.Threading.Tasks;
using SchoolApp.Base.Page;
using SchoolApp.Base.Helpers;
using Acr.UserDialogs;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using SchoolApp.Models;
using SchoolApp.Shared;
using SchoolApp.Base.Session;

namespace SchoolApp.ViewModels.Users
{
    class UserNotificationViewModel : BasePageModel
    {
        #region Properties
        /// <summary>
        /// Backing field for Items; the setter raises a change notification so the bound list
        /// redraws.
        /// </summary>
        List<UserNotification> _Items;
        public List<UserNotification> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Methods

        public override void Init(object initData)
        {
            base.Init(initData);
        }

        /// <summary>
        /// Rebuilds the list on every appearance, so toggles that were changed but not saved are
        /// lost when the view reappears.
        /// </summary>
        public override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Falls back to an empty list when the session, school or licenses are missing, so
            // only the unlicensed entries are shown.
            var licenses = ServiceHelper.GetService<ISession>()?.School?.Licenses ?? new List<LicenseType>();
            var items = new List<UserNotification>();
            // With no current user or no saved types, every type toggle starts unselected.
            var selectedItems = AccountManager.Instance.CurrentUser?.Notifications ?? new List<PushNotificationType>();

            // Four entries are always shown. Together with Task, Library and the email entry, a
            // school with no licenses sees 7 rows, and one with both licenses sees 7 + 5 + 1 = 13.
            items.Add(new UserNotification { Type = PushNotificationType.General, Name = ResourceStrings.News, IsSelected = selectedItems.Contains(PushNotificationType.General) });
            items.Add(new UserNotification { Type = PushNotificationType.UnreadMessage, Name = ResourceStrings.Messages, IsSelected = selectedItems.Contains(PushNotificationType.UnreadMessage) });
            items.Add(new UserNotification { Type = PushNotificationType.Meal, Name = ResourceStrings.Meal, IsSelected = selectedItems.Contains(PushNotificationType.Meal) });
            items.Add(new UserNotification { Type = PushNotificationType.Presence, Name = ResourceStrings.Presence, IsSelected = selectedItems.Contains(PushNotificationType.Presence) });
            // The Management license adds five entries: polls, birthdays, calendar events,
            // documents and reports.
            if (licenses.Contains(LicenseType.Management))
            {
                items.Add(new UserNotification { Type = PushNotificationType.PollQuestion, Name = ResourceStrings.Polls, IsSelected = selectedItems.Contains(PushNotificationType.PollQuestion) });
                items.Add(new UserNotification { Type = PushNotificationType.Birthday, Name = ResourceStrings.Birthdays, IsSelected = selectedItems.Contains(PushNotificationType.Birthday) });
                items.Add(new UserNotification { Type = PushNotificationType.CalendarEvent, Name = ResourceStrings.CalendarEvents, IsSelected = selectedItems.Contains(PushNotificationType.CalendarEvent) });
                items.Add(new UserNotification { Type = PushNotificationType.SchoolDocument, Name = ResourceStrings.TimesheetsCertificates, IsSelected = selectedItems.Contains(PushNotificationType.SchoolDocument) });
                items.Add(new UserNotification { Type = PushNotificationType.Report, Name = ResourceStrings.Reports, IsSelected = selectedItems.Contains(PushNotificationType.Report) });
            }
            // The Fees license adds only the payments entry.
            if (licenses.Contains(LicenseType.Fees))
            {
                items.Add(new UserNotification { Type = PushNotificationType.InvoiceCreated, Name = ResourceStrings.Payments, IsSelected = selectedItems.Contains(PushNotificationType.InvoiceCreated) });
            }
            items.Add(new UserNotification { Type = PushNotificationType.TodoTask, Name = ResourceStrings.Task, IsSelected = selectedItems.Contains(PushNotificationType.TodoTask) });

            items.Add(new UserNotification { Type = PushNotificationType.LibraryItem, Name = ResourceStrings.Library, IsSelected = selectedItems.Contains(PushNotificationType.LibraryItem) });

            // This entry is marked by UserNotificationType rather than Type, and OnSave uses that
            // to read it separately. It defaults to selected when there is no current user.
            items.Add(new UserNotification { UserNotificationType = UserNotificationType.SendEmail, Name = ResourceStrings.SendEmailNotifications, IsSelected = AccountManager.Instance.CurrentUser?.SendEmail ?? true });

            Items = items;
        }

        protected override async void OnSave()
        {
            using (new BusyHelper(this, ""))
            {
                // Keeps the Type of each selected entry whose UserNotificationType is
                // GeneralNotification, which leaves out the SendEmail entry.
                var selected = Items.Where(x => x.IsSelected && x.UserNotificationType == UserNotificationType.GeneralNotification).Select(x => x.Type).ToList();
                // If no SendEmail entry exists, true is sent.
                var sendEmail = Items.FirstOrDefault(x => x.UserNotificationType == UserNotificationType.SendEmail)?.IsSelected ?? true;
                // Both change flags are set to true, so each save sends the full notification list
                // and the email flag together.
                var request = new UserUpdateModel
                {
                    ID = AccountManager.Instance.CurrentUser.ID,
                    NotificationChanged = true,
                    Notifications = selected,
                    SendEmailChanged = true,
                    SendEmail = sendEmail
                };
                var response = await ServiceHelper.GetService<IUserService>().UpdateUser(request);
                // The local user is updated only when Content is true. On false, the next
                // appearance still shows the previously stored values.
                if (response.Content)
                {
                    AccountManager.Instance.CurrentUser.Notifications = selected;
                    AccountManager.Instance.CurrentUser.SendEmail = sendEmail;
                }
                // Runs whether or not the update succeeded, and still inside the BusyHelper scope.
                await PageNavigation.BackAsync();
            }
        }
        #endregion Methods    
    }
}
