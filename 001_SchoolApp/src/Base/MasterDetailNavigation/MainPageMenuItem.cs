/*
 * A menu entry for the master-detail shell, carrying its title, icon, page type, required right,
 * sort order, menu type, cached page, view model type and init data. The selection, visibility and
 * badge properties are set through SetField with their property names. PageType decides which
 * visibility rule the shell applies to the entry.
 */
using FreshMvvm;
using SchoolApp.Base.ViewModels;
using SchoolApp.Language.Resources;
using System;
using SchoolApp.Shared.Models;
using Xamarin.Forms;

namespace SchoolApp.Base.MasterDetailNavigation
{
    using Page = Xamarin.Forms.Page;

    [Flags]
    public enum PageType
    {
        Regular,
        Login,
        Profile,
        MainGeneral,
        MainSchool,
        Logout,
        Link
    }

    public class MainPageMenuItem : PropertyChangedBase
    {
        bool _IsSelected;
        bool _IsVisible;
        int? _NotificationNumber;

        public string Title { get; set; }
        public string Icon { get; set; }
        public PageType PageType { get; set; }
        public Right? ViewRight { get; set; }
        public int Order { get; set; }
        public AppMenuType? AppMenuItemType { get; set; }
        public Page Page { get; set; }
        public Type ViewModelType { get; set; }
        public Object Data { get; set; }
        public BasePageModel PageModel { get; set; }

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                SetField(ref _IsSelected, value, nameof(IsSelected));
            }
        }

        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                SetField(ref _IsVisible, value, nameof(IsVisible));
            }
        }

        public int? NotificationNumber
        {
            get
            {
                return _NotificationNumber;
            }
            set
            {
                SetField(ref _NotificationNumber, value, nameof(NotificationNumber));
            }
        }

        /// <summary>
        /// The icon width is one eighth of the screen width, so a width of 400 gives 50.
        /// </summary>
        public double MenuIconWidth { get => App.ScreenWidth / 8.0; }
    }
}
