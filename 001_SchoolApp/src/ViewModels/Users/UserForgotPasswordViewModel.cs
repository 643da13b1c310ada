/*
 * Lets a user ask for a password reset by email. The constructor creates the Email field and
 * attaches its rules; ResetCommand then runs OnReset, which validates the input and sends the
 * address with the current school id to the security service. A confirmation popup appears only
 * when the service returns content. Errors are sent to Sentry, and the loading indicator is
 * cleared on every path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SchoolApp.Base.ViewModels;
using Acr.UserDialogs;
using SchoolApp.Resx;
using SchoolApp.Base.Validations;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Base.Helpers;
using Microsoft.Maui.Controls;
using SchoolApp.Shared;
using SchoolApp.Synchronization;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;

namespace SchoolApp.ViewModels.Users
{
    class UserForgotPasswordViewModel : BasePageModel
    {
        /// <summary>
        /// Backing field for Email; setting the property replaces the whole validatable object and
        /// raises a change notification.
        /// </summary>
        ValidatableObject<string> _Email;

        public UserForgotPasswordViewModel()
        {
            Email = new ValidatableObject<string>();
            // Must run after Email is assigned, because it adds rules to Email.Validations.
            AddValidations();
        }

        #region Commands

        /// <summary>
        /// A new Command wrapping OnReset is created on every read of this property.
        /// </summary>
        public ICommand ResetCommand => new Command(OnReset);

        #endregion

        #region Properties

        public ValidatableObject<string> Email
        {
            get => _Email;
            set
            {
                _Email = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region ProgressCommands

        /// <summary>
        /// Async void, so callers cannot await it. The try/catch keeps exceptions inside this
        /// method.
        /// </summary>
        private async void OnReset()
        {
            UserDialogs.Instance.ShowLoading(ResourceStrings.Loading);
            try
            {
                // Validate comes from the base class. If it fails, no request is sent, and the
                // finally block only hides the loading indicator.
                if (Validate())
                {
                    // GetValueOrDefault sends 0 as SchoolID when no school id is set.
                    var request = new ForgotPasswordRequestModel
                    {
                        Email = Email.Value,
                        SchoolID = SchoolHelper.SchoolId.GetValueOrDefault(),
                    };
                    var user = await ServiceHelper.GetService<ISecurityService>().ForgotPassword(request);
                    // The popup appears only when the response's Content is non-null. A null
                    // response or null Content ends silently.
                    if (user?.Content != null)
                    {
                        // Loading is hidden before navigating so the indicator does not stay over
                        // the popup. The finally block hides it again.
                        var page = new InformationPopupPage(new InformationViewModel(ResourceStrings.ResetPasswordConfirmation, ResourceStrings.PleaseCheckYourEmailToResetYourPassword, true));
                        UserDialogs.Instance.HideLoading();
                        await PopupPageNavigation.NavigateAsync<InformationPopupPage>(page);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and otherwise swallowed; the user sees no error
                // message.
                Sentry.SentrySdk.CaptureException(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion

        #region Privates
        

        void AddValidations()
        {
            // Rules run in the order added: emptiness first, then email format, each with its own
            // message.
            Email.Validations.Add(new NotNullOrEmptyRule<string>
            {
                ValidationMessage = ResourceStrings.PleaseInputEMail
            });

            Email.Validations.Add(new EmailRule<string>
            {
                ValidationMessage = ResourceStrings.IncorrectEMail
            });
        }

        #endregion
    }
}
