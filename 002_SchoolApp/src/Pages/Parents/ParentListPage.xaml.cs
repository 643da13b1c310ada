/*
 * Parent list page code-behind with compiled XAML, built on the shared list page base.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.Parents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParentListPage : Base.Page.BaseListPage
    {
        public ParentListPage()
        {
            InitializeComponent();
        }
        protected override async void OnChangeFilter()
        {
            // When the filter changes, asks the bound ParentListViewModel to select pupils again
            // and awaits it.
            await (BindingContext as ViewModels.Parents.ParentListViewModel)?.SelectPupils();
        }
    }
}
