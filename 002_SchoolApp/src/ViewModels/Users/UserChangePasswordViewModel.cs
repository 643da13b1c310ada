/*
 * Lets the signed-in user set a new password. Init creates the password and confirmation fields
 * and attaches a non-empty rule to each. OnSave runs validation, checks that the two entries
 * match, sends the update through IUserService and stores the result in the session.
 */
using System;
using FreshMvvm;
using Plugin.Settings.Abstractions;
using SchoolApp.Base.Session;
using SchoolApp.Base.Validations;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.Users
{
    class UserChangePasswordViewModel : BasePageModel
    {
        #region Fields
        private ValidatableObject<string> _Password;
        private ValidatableObject<string> _PasswordConfirmation;
        #endregion

        #region Init

        /// <summary>
        /// The fields must be created before AddValidations adds rules to them. Each Init replaces
        /// any earlier objects together with their rules.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            Password = new ValidatableObject<string>();
            PasswordConfirmation = new ValidatableObject<string>();
            AddValidations();
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        #endregion

        #region Properties

        public ValidatableObject<string> Password
        {
            get => _Password;
            set
            {
                _Password = value;
                RaisePropertyChanged("Password");
            }
        }

        public ValidatableObject<string> PasswordConfirmation
        {
            get => _PasswordConfirmation;
            set
            {
                _PasswordConfirmation = value;
                RaisePropertyChanged("PasswordConfirmation");
            }
        }

        #endregion

        #region Methods

        #region Overrides of BaseEditModel

        /// <summary>
        /// IsBusy stays true across the whole save. It is reset at the end on every path that
        /// completes, including failed validation and mismatched entries.
        /// </summary>
        protected async override void OnSave()
        {
            IsBusy = true;
            if (Validate())
            {
                // Uses a culture-aware invariant comparison, not an ordinal one. A mismatch shows
                // an error and keeps the page open.
                if (string.Equals(Password.Value, PasswordConfirmation.Value, StringComparison.InvariantCulture))
                {
                    var session = FreshIOC.Container.Resolve<ISession>();
                    var model = new UserUpdateModel() { ID = session.Account.CurrentUser.ID, PasswordChanged = true, Password = Password.Value };
                    var result = await FreshIOC.Container.Resolve<IUserService>().UpdateUser(model);
                    // On success, the session's stored token is set to the new password value and
                    // the account is saved to the session again.
                    if (result.Content)
                    {
                        session.Account.CurrentUserAuthentication.Token = model.Password;
                        await session.Account.SaveUserToSession(false);
                    }

                    // The page is popped after any update response, whether Content was true or
                    // false.
                    await CoreMethods.PopPageModel(false, true);
                }

                else
                {
                    ShowValidationError("Введені паролі не співпадають");
                }
            }

            IsBusy = false;
        }

        #endregion

        private void AddValidations()
        {
            Password.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть пароль" });
            PasswordConfirmation.Validations.Add(new NotNullOrEmptyRule<string> { ValidationMessage = "Введіть підтвердження паролю" });
        }

        #endregion
    }
}
