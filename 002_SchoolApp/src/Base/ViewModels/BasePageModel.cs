using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using System.Windows.Input;
using SchoolApp.Base.Validations;
using System.Reflection;
using SchoolApp.Base.Page;
using SchoolApp.Models.PickerModels;
using SchoolApp.Synchronization;
using SchoolApp.Resx;

namespace SchoolApp.Base.ViewModels
{
    /// <summary>
    /// Base for page models: the page, its header commands and filter, busy and save flags, rights
    /// lookups and validation of ValidatableObject properties. PageNavigation sets CurrentPage,
    /// calls Init and WireEvents, then binds the page to the model.
    /// </summary>
    public class BasePageModel : PropertyChangedBase
    {
        protected BasePageModel()
        {
            // Collected once per instance from the concrete type, so Validate checks only public
            // properties typed ValidatableObject<>.
            _ValidationProperties = this.GetType().GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ValidatableObject<>)).ToList();
        }

        public ICommand SaveCommand
        {
            get
            {
                // A new Command is created on every read of this property.
                return new Command(OnSave);
            }
        }

        #region Properties

        /// <summary>
        /// The page shown for this model, set by PageNavigation before Init.
        /// </summary>
        public Microsoft.Maui.Controls.Page CurrentPage { get; set; }

        private IPageHeaderFilter _PageHeaderFilterSelected;
        public IPageHeaderFilter PageHeaderFilterSelected
        {
            get { return _PageHeaderFilterSelected; }
            set
            {
                // The filter hook runs after the change notice, on every assignment, including the
                // same value again.
                _PageHeaderFilterSelected = value;
                RaisePropertyChanged("PageHeaderFilterSelected");
                FilterChanged();
            }
        }

        private List<TopMenuCommand> _TopMenuCommands;
        public List<TopMenuCommand> TopMenuCommands
        {
            get { return _TopMenuCommands; }
            set
            {
                _TopMenuCommands = value;
                RaisePropertyChanged("TopMenuCommands");
            }
        }

        private BaseFilterPickerModel _FilterModel;
        public BaseFilterPickerModel FilterModel
        {
            get { return _FilterModel; }
            set
            {
                _FilterModel = value;
                RaisePropertyChanged("FilterModel");
            }
        }

        private List<PageHeaderCommand> _PageHeaderCommandList;
        public List<PageHeaderCommand> PageHeaderCommandList
        {
            get { return _PageHeaderCommandList; }
            set
            {
                _PageHeaderCommandList = value;
                RaisePropertyChanged("PageHeaderCommandList");
            }
        }

        private bool _IsBusy;
        public bool IsBusy
        {
            get { return _IsBusy; }
            set
            {
                _IsBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private bool _IsSaveEnabled;
        public bool IsSaveEnabled
        {
            get { return _IsSaveEnabled; }
            set
            {
                _IsSaveEnabled = value;
                RaisePropertyChanged("IsSaveEnabled");
            }
        }

        /// <summary>
        /// Set by pages once they hold unsaved changes; the page asks before going back while this
        /// or IsSaveEnabled is set.
        /// </summary>
        private bool _IsSaveButtonEnabled;
        public bool IsSaveButtonEnabled
        {
            get { return _IsSaveButtonEnabled; }
            set
            {
                _IsSaveButtonEnabled = value;
                RaisePropertyChanged("IsSaveButtonEnabled");
            }
        }

        /// <summary>
        /// The page shows IsEmptyText in place of its list while this is set.
        /// </summary>
        private bool _IsEmpty;
        public bool IsEmpty
        {
            get { return _IsEmpty; }
            set
            {
                _IsEmpty = value;
                RaisePropertyChanged("IsEmpty");
            }
        }

        private string _IsEmptyText;
        public string IsEmptyText
        {
            get { return _IsEmptyText; }
            set
            {
                _IsEmptyText = value;
                RaisePropertyChanged("IsEmptyText");
            }
        }

        /// <summary>
        /// Shows the page's notice that the pupil has no paid subscription.
        /// </summary>
        private bool _NoPupilSubscription;
        public bool NoPupilSubscription
        {
            get { return _NoPupilSubscription; }
            set
            {
                _NoPupilSubscription = value;
                RaisePropertyChanged("NoPupilSubscription");
            }
        }

        /// <summary>
        /// Shows the page's notice that the parent has no paid subscription for the pupil.
        /// </summary>
        private bool _NoParentSubscription;
        public bool NoParentSubscription
        {
            get { return _NoParentSubscription; }
            set
            {
                _NoParentSubscription = value;
                RaisePropertyChanged("NoParentSubscription");
            }
        }
        #endregion

        /// <summary>
        /// Receives the data the page was opened with.
        /// </summary>
        public virtual void Init(object initData = null)
        {
        }

        /// <summary>
        /// Forwards the page's Appearing and Disappearing events to ViewIsAppearing and
        /// ViewIsDisappearing.
        /// </summary>
        public void WireEvents(Microsoft.Maui.Controls.Page page)
        {
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
        }

        public virtual void ViewIsAppearing(object sender, EventArgs e)
        {
        }

        public virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens TPage bound to a new TPageModel initialised with data, through PageNavigation.
        /// </summary>
        public Task PushPageModel<TPageModel, TPage>(object data = null)
            where TPageModel : BasePageModel where TPage : Microsoft.Maui.Controls.Page
        {
            return PageNavigation.NavigateAsync<TPageModel, TPage>(data);
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        private List<PropertyInfo> _ValidationProperties;
        /// <summary>
        /// Runs every ValidatableObject, shows one alert if any fails and returns false. The
        /// message is the first error of the first failing property.
        /// </summary>
        public bool Validate()
        {
            var appearValidation = true;
            var message = string.Empty;
            var haveValue = false;
            foreach (var prop in _ValidationProperties)
            {
                var field = prop.GetValue(this);
                // A null ValidatableObject property throws here, so each must be created before
                // Validate runs.
                var fieldType = field.GetType();
                if (!(bool)fieldType.GetMethod("Validate").Invoke(field, null))
                {
                    appearValidation = false;
                    if (!haveValue)
                    {
                        var val = GetPropertyValue(fieldType, field, "Value");
                        haveValue = (val != null && val.ToString() != string.Empty);
                    }
                    if (string.IsNullOrEmpty(message))
                    {
                        var errors = ((List<string>)GetPropertyValue(fieldType, field, "Errors"));
                        // A failed Validate always leaves at least one entry, so index 0 exists. A
                        // null rule message leaves message empty, and the next failing property
                        // supplies it.
                        message = errors[0];
                    }
                }
                else
                {
                    haveValue = true;
                }
            }
            if (!appearValidation)
            {
                // The generic message applies only when every property failed and none held a
                // non-empty value, e.g. a blank form.
                if (!haveValue)
                    message = "Поля не можуть бути пустими";
                ShowValidationError(message);
            }
            return appearValidation;
        }

        private object GetPropertyValue(System.Type objType, object obj , string propertyName)
        {
            return objType.GetProperty(propertyName).GetValue(obj);
        }

        public void ShowValidationError(string message)
        {
            // The alert task is not awaited, so Validate returns before the user dismisses it.
            CurrentPage?.DisplayAlert("Валідація", message, "ОК");
        }

        /// <summary>
        /// Alerts on the model's page: with one button, and with accept and cancel, where true
        /// means accept. A message alone gets no title and the OK button.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            return CurrentPage.DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return CurrentPage.DisplayAlert(title, message, accept, cancel);
        }

        public Task DisplayAlert(string message)
        {
            return CurrentPage.DisplayAlert(string.Empty, message, ResourceStrings.OK);
        }

        /// <summary>
        /// Tells the user the server did not answer the request, with the same text the REST
        /// client uses for an unreachable server.
        /// </summary>
        public Task DisplayServerError()
        {
            return DisplayAlert(ResourceStrings.Error, ResourceStrings.ServerIsTemporarilyUnavailableDueToScheduledMaintenancePleaseTryAgainLater, ResourceStrings.OK);
        }

        protected virtual void FilterChanged()
        {
        }

        /// <summary>
        /// Asks the account manager on each call, so it follows the signed-in user.
        /// </summary>
        protected bool HasRight(SchoolApp.Shared.Models.Right right)
        {
            return AccountManager.Instance.HasRight(right);
        }

        protected virtual void OnSave()
        {
        }

        /// <summary>
        /// Read on every access, so it follows the signed-in user. With no user signed in it
        /// throws.
        /// </summary>
        protected SchoolApp.Shared.Models.UserGroupType UserGroup => AccountManager.Instance.CurrentUser.UserType;
    }
}
