using Microsoft.Maui.Controls;
using System;
using SchoolApp.Resx;
using SchoolApp.Pages;
using SchoolApp.Base.Page;
using CommunityToolkit.Maui.Core.Extensions;
using Sentry.Protocol;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.ListView;
using Newtonsoft.Json;

namespace SchoolApp.Pages.PupilPayment
{
    public partial class PupilPaymentView : BaseHeaderView
    {
    }

}
