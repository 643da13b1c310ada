/*
 * Builds the pupil payment page by first broadcasting a school-check message with this view's type
 * name and the school type, then loading its XAML.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Shared;
using static SchoolApp.Shared.ESharedEnum;

namespace SchoolApp.Pages.PupilPayment
{
    public partial class PupilPaymentView : BaseHeaderView
    {
        public PupilPaymentView()
	    {
	        // Sent before InitializeComponent, so recipients handle it before this page's controls
	        // exist.
	        WeakReferenceMessenger.Default.Send(new CheckSchoolViewMessage(true, this.GetType().Name, SharedClass.SchoolInformation.SchoolTypeEnum));

            InitializeComponent();
        }
    }
}
