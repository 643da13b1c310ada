/*
 * Sets up the pupil payment page: the constructor hides the navigation bar, attaches a
 * PupilPaymentViewModel that is handed this page, and only then builds the page's generated
 * controls.
 */
using SchoolApp.Base.Page;
using SchoolApp.Utils;
using SchoolApp.Pages;
using Syncfusion.Maui.TabView;
using Acr.UserDialogs;
using SchoolApp.Helpers;
using System.Security.Cryptography;
using SchoolApp.Model;
using Syncfusion.Maui.Inputs;
using CommunityToolkit.Maui.Alerts;
using SchoolApp.NotifyHelpers;
using FFImageLoading.Maui;
using SchoolApp.Models;
using Microsoft.Maui.Graphics;
using SchoolApp.Services;
using System.Net;
using System.Security.AccessControl;
using Syncfusion.Maui.ListView;
using Syncfusion.Licensing;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Picker;
using static System.Net.WebRequestMethods;
using CommunityToolkit.Maui.Views;
using SchoolApp.Shared.Helpers;
using static SchoolApp.Pages.NewItemPage;
using ZXing.Net.Maui;
using SchoolApp.Events;
using Microsoft.Maui.Controls.Shapes;
using Color = Microsoft.Maui.Graphics.Color;
using RectangleF = Microsoft.Maui.Graphics.RectangleF;
using SchoolApp.Shared.Events;
using SchoolApp.Helpers.PayFastMobile;
namespace SchoolApp.Pages.PupilPayment
{
    public partial class PupilPaymentView : BaseHeaderView
    {
        #region Constructors
        public PupilPaymentView()
        {
            // Hides the bar the page would show when it is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            // Set before InitializeComponent, so the bindings in the page's markup already have
            // this view model as their context when the controls are created.
            BindingContext = new PupilPaymentViewModel(this);
            InitializeComponent();
        }
        #endregion
    }
}
