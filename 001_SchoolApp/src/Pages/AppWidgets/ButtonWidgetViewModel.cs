/*
 * Drives one widget button from a ButtonWidgetCell. The constructor copies the cell's icon,
 * translated text and background. It subscribes to notification-count messages so the badge can
 * change later. It reads the school's app style to set the icon colour, the border and either a
 * round or a square layout. The message handler and OpenPageCommand keep using the stored cell
 * after construction. The subscription is removed only when Unsubscribe is called. The instance is
 * handed to AccountManager for that purpose.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Synchronization;
using SchoolApp.Shared.Models;
using SchoolApp.Shared.Models.App;
using SchoolApp.Shared.Models.App.Page;
using System.Windows.Input;

namespace SchoolApp.Pages.AppWidgets
{
    public class ButtonWidgetViewModel : PropertyChangedBase, IMessagingCenterSubscribtion
    {
        #region -- Private attributes --
        /// <summary>
        /// Only the navigation branch of OpenPageCommand runs through this lock; the browser branch
        /// calls OpenUrlAsync directly.
        /// </summary>
        private PreventMultipleOpenLock _PreventMultipleOpenLock;
        /// <summary>
        /// Kept for the lifetime of the instance because the message handler compares its
        /// AppPageType and the command reads its AppPageType and Parameter.
        /// </summary>
        private ButtonWidgetCell _Cell;
        private string _Icon;
        private string _IconColor;
        private string _Name;
        private string _Background;
        private string _NotificationNumber;
        private Brush _Stroke;
        private double _StrokeThickness;
        private CornerRadius _CornerRadius;
        private LayoutOptions _ButtonTextLayoutOptions;
        private LayoutOptions _ButtonIconLayoutOptions;
        private LayoutOptions _ButtonContentStackVerticalOptions;
        private Thickness _ButtonContentStackMargin;
        private Thickness _BadgeViewMargin;
        #endregion

        #region -- Constructor --
        public ButtonWidgetViewModel(string locale, ButtonWidgetCell cell)
        {
            _PreventMultipleOpenLock = new PreventMultipleOpenLock();
            _Cell = cell;
            Icon = cell.IconUrl;
            // Translated once with the locale passed in; Name is not recomputed if the locale
            // changes afterwards.
            Name = cell.Text.GetTranslation(locale);
            Background = cell.BackgroundUrl;

            // register for the notification number changed
            MessagingCenter.Subscribe<NotificationModel>(this, Session.NOTIFICATION_NUMBER, notification =>
            {
                // Messages for other page types are ignored, so each button's badge reflects only
                // the count for its own page.
                if (notification.AppPageType == _Cell.AppPageType)
                {
                    // The update is posted to the main thread because NotificationNumber feeds a
                    // bound view and the message may arrive on another thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // For example, Number 3 becomes the text "3", while 0 or a negative count
                        // sets null and clears the badge text.
                        if (notification.Number > 0)
                        {
                            NotificationNumber = $"{notification.Number}";
                        }
                        else
                        {
                            NotificationNumber = null;
                        }
                    });
                }
            });

            // Registers this instance as an IMessagingCenterSubscribtion; Unsubscribe below is the
            // teardown for the subscription made just above.
            AccountManager.Instance.RegisterMessagingCenterSubscribtion(this);

            // With no session, or no style data, the null-conditional chain leaves school and
            // appColorModel null, and every style branch below takes its default.
            var school = ServiceHelper.GetService<ISession>()?.SchoolDataModel;
            var appColorModel = school?.AppStyle?.AppColorModel;

            // set the color of the icon
            if (appColorModel?.HasWidgetButtonIconColor == true &&
                !string.IsNullOrWhiteSpace(appColorModel.WidgetButtonIconColor))
            {
                // Both the flag and a non-blank value are needed; a set flag with empty or
                // whitespace text still gives null.
                IconColor = appColorModel.WidgetButtonIconColor;
            }
            else
            {
                IconColor = null;
            }

            // set the stroke
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'string->Color' is unsupported on: 'ios' 14.2 and later, 'maccatalyst' 14.2 and later
            if (appColorModel?.HasWidgetButtonBorderColor == true &&
                !string.IsNullOrEmpty(appColorModel?.WidgetButtonBorderColor))
            {
                // The configured string is parsed with Color.FromArgb, and a 1-unit border is
                // drawn only in this case.
                Stroke = Color.FromArgb(appColorModel.WidgetButtonBorderColor);
                StrokeThickness = 1;
            }
            else
            {
                // Transparent with zero thickness means no visible border when no colour is
                // configured.
                Stroke = Colors.Transparent;
                StrokeThickness = 0;
            }
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'string->Color' is unsupported on: 'ios' 14.2 and later, 'maccatalyst' 14.2 and later

            if (school?.AppStyle?.HasRoundButtons == true)
            {
                // Round style uses a radius of 50 with icon, text and content stack centred. The
                // badge margin is (0, 16, 8, 0), i.e. 16 down from the top and 8 in from the
                // right.
                CornerRadius = 50;
                ButtonIconLayoutOptions = LayoutOptions.Center;
                ButtonTextLayoutOptions = LayoutOptions.Center;
                ButtonContentStackVerticalOptions = LayoutOptions.Center;
                ButtonContentStackMargin = 0;
                BadgeViewMargin = new Thickness(0, 16, 8, 0);
            }
            else
            {
                // Square style uses a radius of 8 with content anchored bottom-left by a 12-unit
                // left and bottom margin. The badge sits 8 from the top and right.
                CornerRadius = 8;
                ButtonIconLayoutOptions = LayoutOptions.Start;
                ButtonTextLayoutOptions = LayoutOptions.Start;
                ButtonContentStackVerticalOptions = LayoutOptions.End;
                ButtonContentStackMargin = new Thickness(12, 0, 0, 12);
                BadgeViewMargin = new Thickness(0, 8, 8, 0);
            }
        }
        #endregion

        #region -- Public properties --
        public string Icon
        {
            get => _Icon;
            set => SetField(ref _Icon, value);
        }

        public string IconColor
        {
            get => _IconColor;
            set => SetField(ref _IconColor, value);
        }

        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }

        public string Background
        {
            get => _Background;
            set => SetField(ref _Background, value);
        }

        public string NotificationNumber
        {
            get => _NotificationNumber;
            set => SetField(ref _NotificationNumber, value);
        }

        public Brush Stroke
        {
            get => _Stroke;
            set => SetField(ref _Stroke, value);
        }

        public double StrokeThickness
        {
            get => _StrokeThickness;
            set => SetField(ref _StrokeThickness, value);
        }

        public CornerRadius CornerRadius
        {
            get => _CornerRadius;
            set => SetField(ref _CornerRadius, value);
        }

        public LayoutOptions ButtonTextLayoutOptions
        {
            get => _ButtonTextLayoutOptions;
            set => SetField(ref _ButtonTextLayoutOptions, value);
        }

        public LayoutOptions ButtonIconLayoutOptions
        {
            get => _ButtonIconLayoutOptions;
            set => SetField(ref _ButtonIconLayoutOptions, value);
        }

        public LayoutOptions ButtonContentStackVerticalOptions
        {
            get => _ButtonContentStackVerticalOptions;
            set => SetField(ref _ButtonContentStackVerticalOptions, value);
        }

        public Thickness ButtonContentStackMargin
        {
            get => _ButtonContentStackMargin;
            set => SetField(ref _ButtonContentStackMargin, value);
        }

        public Thickness BadgeViewMargin
        {
            get => _BadgeViewMargin;
            set => SetField(ref _BadgeViewMargin, value);
        }
        #endregion

        #region -- Bindings --
        /// <summary>
        /// Expression-bodied, so every read of this property builds a new Command instance around
        /// the same logic.
        /// </summary>
        public ICommand OpenPageCommand => new Command(async () =>
        {
            // Browser cells treat Parameter as a URL; when it is null or empty the tap does
            // nothing.
            if (_Cell.AppPageType == AppPageType.Browser)
            {
                if (!string.IsNullOrEmpty(_Cell.Parameter))
                {
                    await RestServiceClient.OpenUrlAsync(_Cell.Parameter);
                }
            }
            else
            {
                // Every other page type navigates by its AppPageType inside the lock's Execute
                // call.
                await _PreventMultipleOpenLock.Execute(async () =>
                {
                    await PageNavigation.NavigateAsync(_Cell.AppPageType);
                });
            }
        });
        #endregion

        #region -- IMessagingCenterSubscribtion implementation --
        public void Unsubscribe()
        {
            // Removes the NotificationModel subscription this instance made under the same
            // Session.NOTIFICATION_NUMBER key in the constructor.
            MessagingCenter.Unsubscribe<NotificationModel>(this, Session.NOTIFICATION_NUMBER);
        }
        #endregion
    }
}
