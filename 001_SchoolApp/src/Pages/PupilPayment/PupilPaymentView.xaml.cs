/*
 * Builds a payment-schedule page that lists pupil payment items from a view model and lets the
 * user expand one item's details at a time by tapping it. The constructor creates and initializes
 * the view model, and both the page and the list bind to it. Page appearing and disappearing are
 * passed on to the view model. The tap handler collapses any open item and opens the tapped one,
 * then redraws the changed rows.
 */
using System;
using System.Threading.Tasks;
using SchoolApp.Base.Helpers;
using Syncfusion.Maui.ListView;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Picker;
using Syncfusion.Maui.DataSource.Extensions;
using SchoolApp.ViewModels.PupilPayment;
using SchoolApp.ViewModels;
using SchoolApp.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using SchoolApp.Resx;

namespace SchoolApp.Pages.PupilPayment;

public partial class PupilPaymentView : Base.Page.BaseHeaderView
{
    PupilPaymentViewModel _ViewModel;

    /// <summary>
    /// The item whose details are currently open, or null when none is.
    /// </summary>
    PupilPaymentModel tappedItem;

    SfListView listView;


    public PupilPaymentView()
    {
        InitializeComponent();

        _ViewModel = new PupilPaymentViewModel();
        _ViewModel.Init(null);
        listView.BindingContext = _ViewModel;
        this.BindingContext = _ViewModel;
    }


    private void InitializeComponent()
    {
        SetValue(PageHeaderProperty, ResourceStrings.PaymentSchedule);
        SetBinding(IsBusyProperty, new Binding("IsBusy"));
        SetBinding(FilterModelProperty, new Binding("FilterModel"));
        SetBinding(TopMenuCommandsProperty, new Binding("TopMenuCommands"));

        listView = new SfListView
        {
            AutoFitMode = AutoFitMode.DynamicHeight,
            Margin = new Thickness(0),
            SelectionMode = Syncfusion.Maui.ListView.SelectionMode.None,
            SelectionBackground = Brush.Transparent,
            HeaderTemplate = CreateBalanceHeaderTemplate(),
            ItemTemplate = new DataTemplate(LoadItemTemplate),
        };

        if (Application.Current != null
            && Application.Current.Resources.TryGetValue("PageBackgroundColor", out var pageBackground))
        {
            listView.SetValue(VisualElement.BackgroundColorProperty, pageBackground);
        }

        listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("Items"));
        listView.ItemTapped += ListView_ItemTapped;

        InnerContent = listView;
    }


    public override Task OnAppearing()
    {
        _ViewModel.ViewIsAppearing(this, new EventArgs());
        return base.OnAppearing();
    }


    public override Task OnDisappearing()
    {
        _ViewModel.ViewIsDisappearing(this, new EventArgs());
        return base.OnDisappearing();
    }


    private void ListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {

        // Collapse the open item first, so at most one item is expanded.
        if (tappedItem != null && tappedItem.IsDetailVisible == true)
        {
            int? previousIndex = listView.DataSource.DisplayItems.IndexOf(tappedItem);
            tappedItem.IsDetailVisible = false;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                listView.RefreshItem((int)previousIndex, (int)previousIndex);
            });
        }

        // Tapping the open item again leaves everything collapsed. A tap on a non-payment item
        // while nothing is open also ends here, since both sides are null.
        if (tappedItem == e.DataItem as PupilPaymentModel)
        {
            tappedItem = null; 
            return;
        }

        if (e.DataItem is PupilPaymentModel)
        {
            tappedItem = e.DataItem as PupilPaymentModel;
            tappedItem.IsDetailVisible = true;

            int currentIndex = listView.DataSource.DisplayItems.IndexOf(e.DataItem);
            // Redraw the row so its dynamic height fits the shown details.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                listView.RefreshItem(currentIndex, currentIndex);
            });
        }
    }

}
