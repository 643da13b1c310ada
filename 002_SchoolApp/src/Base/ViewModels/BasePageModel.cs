using System;
using System.Collections.Generic;
using System.Linq;
using FreshMvvm;
using Xamarin.Forms;
using System.Windows.Input;
using SchoolApp.Base.Validations;
using System.Reflection;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;

namespace SchoolApp.Base.ViewModels
{
    /// <summary>
    /// Base for FreshMvvm page models: header filters and commands, busy and save flags, rights
    /// lookups and validation of ValidatableObject properties.
    /// </summary>
    public class BasePageModel : FreshBasePageModel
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

        private List<IPageHeaderFilter> _PageHeaderFilterList;
        public List<IPageHeaderFilter> PageHeaderFilterList
        {
            get { return _PageHeaderFilterList; }
            set
            {
                _PageHeaderFilterList = value;
                RaisePropertyChanged("PageHeaderFilterList");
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
        #endregion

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
            CoreMethods.DisplayAlert("Валідація", message, "ОК");
        }

        protected virtual void FilterChanged()
        {
        }

        /// <summary>
        /// The session is resolved from the FreshIOC container on each call. An unregistered
        /// ISession, or a null Account, throws.
        /// </summary>
        protected bool HasRight(SchoolApp.Shared.Models.Right right)
        {
            return FreshMvvm.FreshIOC.Container.Resolve<ISession>().Account.HasRight(right);
        }

        protected virtual void OnSave()
        {
        }

        /// <summary>
        /// Resolved on every access, so it follows the current session's user.
        /// </summary>
        protected SchoolApp.Shared.Models.UserGroupType UserGroup => FreshMvvm.FreshIOC.Container.Resolve<ISession>().Account.CurrentUser.UserType;
    }
}
