using SchoolApp.Utils;
using Microsoft.Maui.Controls;
using SchoolApp.Components;
using SchoolApp.Services.AcademicYear;
using SchoolApp.Services;
using System;
using SchoolApp.Resx;
using SchoolApp.Pages;
using SchoolApp.Base.Page;
using SchoolApp.Services.PupilPaymentTransactions;
using CommunityToolkit.Maui.Core.Extensions;
using SchoolApp.Services.Pupil;
using SchoolApp.Services.PupilPayments;
using SchoolApp.Services.PupilPaymentCategories;
using SchoolApp.Services.PupilPaymentAmount;
using Sentry.Protocol;
using static SchoolApp.Utils.Enum.EUtils;
using SchoolApp.Services.PupilPaymentRequest;
using SchoolApp.Services.AccountConnection;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.ListView.Helpers;
using Syncfusion.Maui.ListView;
using Newtonsoft.Json;
using SchoolApp.Services.BaseEntity;
using SchoolApp.Database;

namespace SchoolApp.Pages.PupilPayment
{
    public partial class PupilPaymentView : BaseHeaderView
    {
    }

}
