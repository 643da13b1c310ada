using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Controls;
using Sentry;
using SchoolApp.Base.View;
using SchoolApp.Constants;
using SchoolApp.Models;
using SchoolApp.Models.EventModels;
using SchoolApp.Models.ParentModels;
using SchoolApp.Models.PickerModels;
using SchoolApp.Models.TemplateViewModels;
using Syncfusion.Maui.Rotator;
using System.Collections.Generic;
using Microsoft.Maui.Devices;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SchoolApp.Base.Controls;
using SchoolApp.Interfaces;
using SchoolApp.Extensions;
using Color = Microsoft.Maui.Graphics.Color;
#if __ANDROID__
using Android.Telephony;
using Microsoft.Maui.Platform;
using Plugin.Media.Abstractions;
using Colors = Android.Graphics.Colors;
using SpaceMemberAnalytics.Utilities;
using SpaceMemberAnalytics.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration;
using View = Microsoft.Maui.Controls.View;
using Microsoft.Maui.Graphics;
using Acr.UserDialogs;
using Microsoft.Maui.Rendering;
#endif
#if IOS
using Newtonsoft.Json;
using UIKit;
#endif
namespace SchoolApp.Base.Page
{
    public partial class BaseHeaderView
    {



        public bool IsCustomHeader
        {
            get { return (bool)GetValue(IsCustomHeaderProperty); }
            set { SetValue(IsCustomHeaderProperty, value); }
        }

        public bool IsSubHeaderVisible
        {
            get { return (bool)GetValue(IsSubHeaderVisibleProperty); }
            set { SetValue(IsSubHeaderVisibleProperty, value); }
        }

        public bool HideHeaderBackgroundImage
        {
            get { return (bool)GetValue(HideHeaderBackgroundImageProperty); }
            set { SetValue(HideHeaderBackgroundImageProperty, value); }
        }

        public bool ShowBackButton
        {
            get { return (bool)GetValue(ShowBackButtonProperty); }
            set { SetValue(ShowBackButtonProperty, value); }
        }
        public string PageHeader
        {
            get { return (string)GetValue(PageHeaderProperty); }
            set
            {
                PageHeaderLabel.Text = value;
                StorePageHeader = value;
                SetValue(PageHeaderProperty, value);
            }
        }
        public List<TopMenuCommand> TopMenuCommands
        {
            get => (List<TopMenuCommand>)GetValue(TopMenuCommandsProperty);
            set => SetValue(TopMenuCommandsProperty, value);
        }
        public BaseFilterPickerModel FilterModel
        {
            get { return (BaseFilterPickerModel)GetValue(FilterModelProperty); }
            set
            {
                SetValue(FilterModelProperty, value);
            }
        }
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set { SetValue(IsBusyProperty, value); }
        }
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
BindableProperty.Create(nameof(PageHeader), typeof(string), typeof(BaseHeaderView), propertyChanged: (bindable, oldValue, newValue) =>
{
    ((BaseHeaderView)bindable).ApplyPageHeader(newValue as string);
});

        private void ApplyPageHeader(string value)
        {
            PageHeaderLabel.Text = value;
            StorePageHeader = value;
        }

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
BindableProperty.Create(nameof(FilterModel), typeof(BaseFilterPickerModel), typeof(BaseHeaderView));

        public static readonly BindableProperty IsBusyProperty =
 BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(BaseHeaderView), false, defaultBindingMode: BindingMode.TwoWay);
        #endregion
    }
}
