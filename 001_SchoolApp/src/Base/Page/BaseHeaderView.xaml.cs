using System.Windows.Input;
using Acr.UserDialogs;
using SchoolApp.Base.Locks;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;

namespace SchoolApp.Base.Page
{
    /// <summary>
    /// Represents the base header view for pages with a header.
    /// </summary>
    public partial class BaseHeaderView : BaseView
    {
        /// <summary>
        /// Lock to prevent multiple opening of filter picker.
        /// </summary>
        PreventMultipleOpenLock _PreventMultipleOpenLock;

        #region Property

        public static readonly BindableProperty IsCustomHeaderProperty =
            BindableProperty.Create(nameof(IsCustomHeader), typeof(bool), typeof(BaseHeaderView), false);

        public static readonly BindableProperty IsSubHeaderVisibleProperty =
            BindableProperty.Create(nameof(IsSubHeaderVisible), typeof(bool), typeof(BaseHeaderView), true);

        public static readonly BindableProperty HideHeaderBackgroundImageProperty =
            BindableProperty.Create(nameof(HideHeaderBackgroundImage), typeof(bool), typeof(BaseHeaderView), false);

        public static readonly BindableProperty ShowBackButtonProperty =
            BindableProperty.Create(nameof(ShowBackButton), typeof(bool), typeof(BaseHeaderView), false);

        public static readonly BindableProperty PageHeaderProperty =
            BindableProperty.Create(nameof(PageHeader), typeof(string), typeof(BaseHeaderView));

        public static readonly BindableProperty TopMenuCommandsProperty =
            BindableProperty.Create(nameof(TopMenuCommands), typeof(List<TopMenuCommand>), typeof(BaseHeaderView), null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                var baseHeader = (BaseHeaderView)bindable;
                if (newValue is List<TopMenuCommand> commands && commands.Count > 0)
                {
                    baseHeader.MenuToolbar.IsVisible = true;
                }
            });

        public static readonly BindableProperty FilterModelProperty =
            BindableProperty.Create(nameof(FilterModel), typeof(Models.PickerModels.BaseFilterPickerModel), typeof(BaseHeaderView));

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(BaseHeaderView), false, defaultBindingMode: BindingMode.TwoWay);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseHeaderView"/> class.
        /// </summary>
        public BaseHeaderView()
        {
            InitializeComponent();

            // PageContainer binds to this view itself rather than to the page model, so XAML
            // inside it reads properties such as PageHeader and BackCommand from here.
            PageContainer.BindingContext = this;
            // One lock serves this view for its lifetime, so the guard against multiple opening
            // covers every filter tap on this page.
            _PreventMultipleOpenLock = new PreventMultipleOpenLock();
        }

        /// <summary>
        /// Called when the header view is appearing.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public override Task OnAppearing()
        {
            // The back button is shown only when the main page is a NavigationPage with more than
            // one page on its stack. A root page, or a page under any other main page, gets no
            // back button.
            if (Application.Current.MainPage is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                ShowBackButton = true;
            }
            else
            {
                // Without a back button, the header label takes a left margin of 16 so the title
                // does not sit flush against the screen edge.
                PageHeaderLabel.Margin = new Thickness(16, 8, 0, 12);
            }

            // The network view is refreshed on each appearance, so its state reflects the moment
            // the page is shown again, not when it was first built.
            NetworkView.Refresh();
            // The base appearing logic runs after the header setup, and its task is returned to
            // the caller.
            return base.OnAppearing();
        }

        /// <summary>
        /// Gets or sets the inner content of the inner content container.
        /// </summary>
        public View InnerContent
        {
            set
            {
                InnerContentContainer.Content = value;
            }
            get
            {
                return InnerContentContainer.Content;
            }
        }

        /// <summary>
        /// Gets or sets the content of the header.
        /// </summary>
        public View HeaderContent
        {
            set
            {
                HeaderContentContainer.Content = value;
            }
            get
            {
                return HeaderContentContainer.Content;
            }
        }

        /// <summary>
        /// Gets or sets the sub-header content.
        /// </summary>
        public View SubHeaderContent
        {
            set
            {
                SubHeaderContentContainer.Content = value;
            }
            get
            {
                return SubHeaderContentContainer.Content;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a custom header.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a custom header; otherwise, <c>false</c>.
        /// </value>
        public bool IsCustomHeader
        {
            set
            {
                SetValue(IsCustomHeaderProperty, value);
            }
            get
            {
                return (bool)GetValue(IsCustomHeaderProperty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sub hedaer visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is sub hedaer visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSubHeaderVisible
        {
            set
            {
                SetValue(IsSubHeaderVisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(IsSubHeaderVisibleProperty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether header background image will be hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if header background image will be hidden; otherwise, <c>false</c>.
        /// </value>
        public bool HideHeaderBackgroundImage
        {
            set
            {
                SetValue(HideHeaderBackgroundImageProperty, value);
            }
            get
            {
                return (bool)GetValue(HideHeaderBackgroundImageProperty);
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether show back button.
        /// </summary>
        /// <value>
        ///   <c>true</c> if show back button; otherwise, <c>false</c>.
        /// </value>
        public bool ShowBackButton
        {
            set
            {
                SetValue(ShowBackButtonProperty, value);
            }
            get
            {
                return (bool)GetValue(ShowBackButtonProperty);
            }
        }

        /// <summary>
        /// Gets or sets the page header text.
        /// </summary>
        /// <value>
        /// The page header text.
        /// </value>
        public string PageHeader
        {
            set
            {
                SetValue(PageHeaderProperty, value);
            }
            get
            {
                return (string)GetValue(PageHeaderProperty);
            }
        }

        /// <summary>
        /// Gets the requested commands and toolbar.
        /// </summary>
        /// <value>
        /// The commands and toolbar.
        /// </value>
        public List<TopMenuCommand> TopMenuCommands
        {
            set
            {
                SetValue(TopMenuCommandsProperty, value);
            }
            get
            {
                return (List<TopMenuCommand>)GetValue(TopMenuCommandsProperty);
            }
        }

        /// <summary>
        /// Gets the menu filter model.
        /// </summary>
        /// <value>
        /// The menu filter model.
        /// </value>
        public Models.PickerModels.BaseFilterPickerModel FilterModel
        {
            set
            {
                SetValue(FilterModelProperty, value);
            }
            get
            {
                return (Models.PickerModels.BaseFilterPickerModel)GetValue(FilterModelProperty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BaseHeaderView"/> is busy.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is busy; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy
        {
            set
            {
                SetValue(IsBusyProperty, value);
            }
            get
            {
                return (bool)GetValue(IsBusyProperty);
            }
        }

        /// <summary>
        /// Gets the command for changing the header filter.
        /// </summary>
        public ICommand ChangeHeaderFilterCommand
        {
            get
            {
                // A new Command is created on each read of this property, so bindings that read it
                // more than once get different instances.
                return new Command(async () => await OnChangeHeaderFilter());
            }
        }

        /// <summary>
        /// Gets the command for navigating back in the view.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                // A new Command is created on each read of this property, the same as
                // ChangeHeaderFilterCommand.
                return new Command(OnBack);
            }
        }

        /// <summary>
        /// Handles the action when changing the header filter.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task OnChangeHeaderFilter()
        {
            // The lock wraps the whole picker call, so repeated taps while a picker is opening do
            // not open a second one.
            await _PreventMultipleOpenLock.Execute(async () =>
            {
                // A null FilterModel or one not yet initialized makes the command do nothing,
                // rather than showing an empty picker.
                if (FilterModel?.IsInitiazlized ?? false)
                {
                    await FilterModel.ShowPicker();
                }
            });
        }

        /// <summary>
        /// Handles the action when the back button is pressed.
        /// </summary>
        private async void OnBack()
        {
            // Either save flag being true counts as unsaved changes. Both must be false for the
            // page to be left without asking.
            if (BindingContext is BasePageModel viewModel && (viewModel.IsSaveEnabled || viewModel.IsSaveButtonEnabled))
            {
                VerifyViewSave();
            }
            else
            {
                // With no pending changes, back navigation goes straight through PageNavigation
                // without a prompt.
                await PageNavigation.BackAsync();
            }
        }


        /// <summary>
        /// Handles the event when the back button is pressed.
        /// </summary>
        /// <returns>
        /// true if the action is handled; otherwise, false.
        /// </returns>
        public bool OnBackButtonPressed()
        {
            // The hardware back button uses the same unsaved-changes rule as BackCommand. If the
            // binding context is not a BasePageModel, nothing is checked and back proceeds
            // normally.
            if (BindingContext is BasePageModel viewModel && (viewModel.IsSaveEnabled || viewModel.IsSaveButtonEnabled))
            {
                VerifyViewSave();
                // Returning true stops the platform's own back navigation. Any leaving then
                // happens only through the dialog's No branch.
                return true;
            }

            // Returning false lets the platform carry out the default back navigation.
            return false;
        }


        /// <summary>
        /// Verifies whether the view has unsaved changes before navigating back.
        /// </summary>
        private void VerifyViewSave()
        {
            // The confirm dialog is queued on the main thread, so the caller returns before the
            // user answers. OnBackButtonPressed can then report the press as handled at once.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var confirmConfig = new ConfirmConfig
                {
                    CancelText = ResourceStrings.No,
                    OkText = ResourceStrings.Yes,
                    Message = ResourceStrings.WouldYouLikeToSaveChanges,
                    Title = ResourceStrings.UnsavedChanges
                };

                var response = await UserDialogs.Instance.ConfirmAsync(confirmConfig);

                // A Yes answer saves and keeps the user on the page. No, or dismissing the
                // dialog, leaves the page without saving.
                if (response)
                {
                    (BindingContext as BasePageModel)?.SaveCommand.Execute(null);
                }
                else
                {
                    await PageNavigation.BackAsync();
                }
            });
        }
    }
}
