/*
 * Holds one menu entry's data for the navigation container. IsSelected and IsVisible change
 * through SetField so bound views can follow them, while the other properties are plain.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.MasterDetailNavigation
{
    public class MainPageMenuItem : PropertyChangedBase
    {
        private bool _IsSelected;

        /// <summary>
        /// Assigned by the container; its string form is the page key.
        /// </summary>
        public int Index { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public PageType PageType { get; set; }

        /// <summary>
        /// Null means a regular entry needs no right to be shown.
        /// </summary>
        public Right? ViewRight { get; set; }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetField(ref _IsSelected, value); }
        }

        private bool _IsVisible;

        public bool IsVisible
        {
            get { return _IsVisible; }
            set { SetField(ref _IsVisible, value); }
        }


    }
}
