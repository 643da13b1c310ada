using SchoolApp.Base.ViewModels;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.Base.Helpers;
using System.Windows.Input;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Controls.Network;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Application = Microsoft.Maui.Controls.Application;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using Mopups;
using Mopups.Services;
using Command = Microsoft.Maui.Controls.Command;
using Acr.UserDialogs;

namespace SchoolApp.Base.Page;

[ContentProperty(nameof(InnerContent))]
public partial class BasePage : ContentPage, INavigatePage
{
    private PreventMultipleOpenLock _PreventMultipleOpenLock;

    #region Properties

    public View BackgroundInnerContent
    {
        get => this.BackgroundContainer.Content;
        set => this.BackgroundContainer.Content = value;
    }

    public View InnerContent
    {
        get => ContentContainer.Content;
        set => ContentContainer.Content = value;
    }

    // set only inner content for pages that have headers but no need for them
    public new View Content
    {
        get => InnerContent;
        set => InnerContent = value;
    }

    public View HeaderInnerContent
    {
        get => HeaderContainer.Content;
        set => HeaderContainer.Content = value;
    }

    #endregion

    #region Bindable Properties

    public static readonly BindableProperty PageHeaderProperty = BindableProperty.Create(
        nameof(PageHeader),
        typeof(string),
        typeof(BasePage),
        null,
        BindingMode.OneWay);

    public static readonly BindableProperty PageHeaderLabelProperty = BindableProperty.Create(
        nameof(PageHeaderLabel),
        typeof(string),
        typeof(BasePage),
        null,
        BindingMode.OneWay);

    public static readonly BindableProperty PageHeaderImageSourceProperty = BindableProperty.Create(
        nameof(PageHeaderImageSource),
        typeof(string),
        typeof(BasePage),
        null,
        BindingMode.OneWay);

    public static readonly BindableProperty ShowBackButtonProperty =
        BindableProperty.Create(nameof(ShowBackButton), typeof(bool), typeof(BasePage), false);

    // The toolbar starts hidden; it shows once commands are set.
    public static readonly BindableProperty TopMenuCommandsProperty =
        BindableProperty.Create(nameof(TopMenuCommands), typeof(List<TopMenuCommand>), typeof(BasePage), null, propertyChanged: (bindable, oldValue, newValue) =>
        {
            var basePage = (BasePage)bindable;
            if (newValue is List<TopMenuCommand> commands && commands.Count > 0)
            {
                basePage.MenuToolbar.IsVisible = true;
            }
        });

    public static readonly BindableProperty FilterModelProperty =
        BindableProperty.Create(nameof(FilterModel), typeof(BaseFilterPickerModel), typeof(BasePage));

    public static readonly BindableProperty IsBusyProperty =
        BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(BasePage), false, defaultBindingMode: BindingMode.TwoWay);

    #endregion

    #region Binding Properties

    public string PageHeader
    {
        get => (string)this.GetValue(BasePage.PageHeaderProperty);
        set => this.SetValue(BasePage.PageHeaderProperty, value);
    }

    public string PageHeaderLabel
    {
        get => (string)this.GetValue(BasePage.PageHeaderLabelProperty);
        set => this.SetValue(BasePage.PageHeaderLabelProperty, value);
    }

    public List<TopMenuCommand> TopMenuCommands
    {
        get => (List<TopMenuCommand>)this.GetValue(BasePage.TopMenuCommandsProperty);
        set => this.SetValue(BasePage.TopMenuCommandsProperty, value);
    }

    public string PageHeaderImageSource
    {
        get => (string)this.GetValue(BasePage.PageHeaderImageSourceProperty);
        set => this.SetValue(BasePage.PageHeaderImageSourceProperty, value);
    }

    public bool ShowBackButton
    {
        get => (bool)this.GetValue(BasePage.ShowBackButtonProperty);
        set => this.SetValue(BasePage.ShowBackButtonProperty, value);
    }

    public BaseFilterPickerModel FilterModel
    {
        get => (BaseFilterPickerModel)this.GetValue(BasePage.FilterModelProperty);
        set => this.SetValue(BasePage.FilterModelProperty, value);
    }

    public bool IsBusy
    {
        get => (bool)this.GetValue(BasePage.IsBusyProperty);
        set => this.SetValue(BasePage.IsBusyProperty, value);
    }

    /// <summary>
    /// A new Command is built on every read, so each binding gets its own instance.
    /// </summary>
    public ICommand BackCommand => new Command((() => OnBack()));

    public ICommand ChangeHeaderFilterCommand => new Command((async () => await OnChangeHeaderFilter()));

    #endregion

    #region Constructor

    public BasePage()
    {
        InitializeComponent();
        SetKeyboardSettings();
        On<iOS>().SetUseSafeArea(true);
        NavigationPage.SetHasNavigationBar(this, false);

        // The header binds to the page itself, not the view model, so PageHeader and related
        // properties update it.
        GridHeaderBase.BindingContext = this; // to get updated by headerText

        // Save button side is a sixth-and-a-half of the screen width; on a 390-wide screen that is
        // 60, so margin 20 and corner radius 30, which makes the button round.
        var saveButtonRadius = App.ScreenWidth / 6.5;
        saveActionButton.HeightRequest = saveButtonRadius;
        saveActionButton.WidthRequest = saveButtonRadius;
        saveActionButton.Margin = new Thickness(saveButtonRadius / 3);
        // Corner radius must stay half the side, or the button is no longer a circle.
        saveActionButton.CornerRadius = saveButtonRadius / 2;

        this._PreventMultipleOpenLock = new PreventMultipleOpenLock();
    }

    protected override void OnAppearing()
    {
        // The back button is only turned on here, never off, and only when this page is not the
        // root of a stack deeper than one.
        if (Application.Current.MainPage is NavigationPage mainPage)
        {
            if (mainPage.Navigation.NavigationStack.Count > 1)
            {
                var rootPage = mainPage.GetRootPage();
                if (rootPage != this)
                {
                    this.ShowBackButton = true;
                }
            }
        }

        this.NetworkView.Refresh();
    }

    void SetKeyboardSettings()
    {
        HideSoftInputOnTapped = true;

        // AdjustResize is set on the current activity window, so it affects every page shown in
        // it, not only this one.
#if ANDROID
        if (DeviceInfo.Platform == DevicePlatform.Android)
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize);
#endif

    }
    #endregion

    public Action DisappearingAction { get; set; }

    protected override void OnDisappearing()
    {
        // The base call runs before the action, so the action sees the page already disappearing.
        base.OnDisappearing();

        this.DisappearingAction?.Invoke();
    }

    /// <summary>
    /// With unsaved changes this returns true at once to stop the system back, then asks in a
    /// posted callback because this override cannot await.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        if (this.BindingContext is BasePageModel baseModel)
        {
            if (baseModel.IsSaveEnabled || baseModel.IsSaveButtonEnabled)
            {
                // The dialog runs later on the main thread; answering Yes saves and keeps the page
                // open, No closes it without saving.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    ConfirmConfig confirmConfig = new ConfirmConfig()
                    {
                        CancelText = ResourceStrings.No,
                        OkText = ResourceStrings.Yes,
                        Message = ResourceStrings.WouldYouLikeToSaveChanges,
                        Title = ResourceStrings.UnsavedChanges
                    };
                    if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
                    {
                        baseModel.SaveCommand.Execute(null);
                    }
                    else if (Application.Current.MainPage is NavigationPage navigationPage)
                        await navigationPage.PopAsync();
                });
                // True tells the platform the back press was handled, so nothing is popped until
                // the user answers.
                return true;
            }
        }

        return base.OnBackButtonPressed();
    }

    protected void DisableScrollView()
    {
        this.scrollBase.Orientation = ScrollOrientation.Neither;
    }

    /// <summary>
    /// Same unsaved-changes rule as the hardware back button, used by the header back button
    /// through BackCommand.
    /// </summary>
    private async void OnBack()
    {
        if (this.BindingContext is BasePageModel baseModel)
        {
            if (baseModel.IsSaveEnabled || baseModel.IsSaveButtonEnabled)
            {
                ConfirmConfig confirmConfig = new ConfirmConfig()
                {
                    CancelText = ResourceStrings.No,
                    OkText = ResourceStrings.Yes,
                    Message = ResourceStrings.WouldYouLikeToSaveChanges,
                    Title = ResourceStrings.UnsavedChanges
                };
                // Yes saves and keeps the user on the page; No pops it without saving.
                if (await UserDialogs.Instance.ConfirmAsync(confirmConfig))
                {
                    baseModel.SaveCommand.Execute(null);
                }
                else if (Application.Current.MainPage is NavigationPage navigationPage)
                    await navigationPage.PopAsync();
            }
            else
            {
                if (Application.Current.MainPage is NavigationPage navigationPage)
                    await navigationPage.PopAsync();
            }
        }
        else
        {
            // Pages without a BasePageModel pop with no prompt.
            if (Application.Current.MainPage is NavigationPage navigationPage)
                await navigationPage.PopAsync();
        }
    }

    private async Task OnChangeHeaderFilter()
    {
        // The lock keeps repeated taps from opening the filter picker more than once at a time.
        await this._PreventMultipleOpenLock.Execute(async () =>
        {
            // A null or uninitialized filter model makes the tap do nothing.
            if (this.FilterModel?.IsInitiazlized ?? false)
            {
                await this.FilterModel.ShowPicker();
            }
        });
    }

    public async Task ShowPicker(BaseFilterPickerModel pickerModel)
    {
        await this._PreventMultipleOpenLock.Execute(async () =>
        {
            await pickerModel.ShowPicker();
        });
    }

    public Action<double> BaseContentHeightChanged;

    /// <summary>
    /// Height left for content after the page header and header container are taken off; it can be
    /// zero or negative before layout.
    /// </summary>
    public double BaseContentHeight => this.PageGrid.Height - this.GridHeaderBase.Height - this.HeaderContainer.Height;

    private void BasePageGrid_SizeChanged(object sender, EventArgs e)
    {
        // Listeners get the new content height on every size change of the page grid.
        this.BaseContentHeightChanged?.Invoke(this.BaseContentHeight);
    }

    public bool CancelsTouchesInView = true;
}
