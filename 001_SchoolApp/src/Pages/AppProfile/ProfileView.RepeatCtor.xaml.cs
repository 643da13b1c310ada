/*
 * Supplies the parameterless constructor for the profile page, whose layout comes from the XAML
 * file named on the class.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using SchoolApp.Base.Common.Salt;
using SchoolApp.Base.Page;
using SchoolApp.Models.AppProfile;
using SchoolApp.Pages.AppProfile.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Utility;

namespace SchoolApp.Pages.AppProfile
{
    [XamlFilePath("Pages\\AppProfile\\ProfileView.xaml")]
    public partial class ProfileView : BaseHeaderView
    {
        public ProfileView()
        {
            // Builds the XAML-defined controls, so named elements are only usable after this call.
            InitializeComponent();
        }
    }
}
