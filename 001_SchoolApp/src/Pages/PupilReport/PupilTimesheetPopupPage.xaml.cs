/*
 * Shows a pupil's discipline marks in a popup. The constructor builds the rows in code from the
 * view model's timesheet list, caps the scroll area's height from the screen size, binds the view
 * model, and gives it a close delegate that removes this popup from the Mopups stack. A two-column
 * header sits above one grid per entry that has a mark.
 */
using SchoolApp.Base.Popups;
using SchoolApp.Shared.Models;
using Mopups.Services;

namespace SchoolApp.Pages.PupilReport;

public partial class PupilTimesheetPopupPage : BasePopupPage
{
    double size;

    public PupilTimesheetPopupPage(PupilTimesheetPopupViewModel viewModel)
    {
        InitializeComponent();

        size = App.ScreenWidth / 40;

        // Rows are built straight from viewModel.Model, not through bindings, so they show the
        // list as it is at construction; later changes to the list add no rows.
        initGrids(viewModel);

        // The list scrolls inside 60% of the screen height, e.g. 800 gives 480.
        scrollView.HeightRequest = App.ScreenHeight * 0.6;

        BindingContext = viewModel;

        // The view model's complete command runs the apply callback and then awaits this, so the
        // animated pop starts only after that callback returns.
        viewModel.CloseAction = async () =>
        {
            await MopupService.Instance.PopAsync(true);
        };
    }

    void initGrids(PupilTimesheetPopupViewModel viewModel)
    {
        // The header uses the same 2:1 star split as each entry grid below, so discipline and mark
        // columns line up; e.g. a 300-wide row gives 200 and 100.
        gridEvaluationHeader.ColumnDefinitions = new ColumnDefinitionCollection()
        {
            new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
        };
        gridEvaluationHeader.Add(new Label
        {
            Text = Resx.ResourceStrings.Discipline,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = (Color)Application.Current.Resources["Neutral900Color"],
            FontSize = 10,
            Margin = 3
        }, 0);
        gridEvaluationHeader.Add(new Label
        {
            Text = Resx.ResourceStrings.Mark,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = (Color)Application.Current.Resources["Neutral900Color"],
            FontSize = 10,
            Margin = 3
        }, 1);

        foreach (var item in viewModel.Model.PupilTimesheetList)
        {
            // Only a null MarkString drops an entry; an empty string still gets a row.
            if (item.MarkString != null)
            {
                Grid grid = new Grid()
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };

                grid.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                };


                grid.Add(new Label { Text = item.DisciplineName, HorizontalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["Neutral700Color"], FontSize = 12, Margin = 5, LineBreakMode = LineBreakMode.WordWrap}, 0);
                grid.Add(new Label { Text = item.MarkString, HorizontalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["Neutral700Color"], FontSize = 12, Margin = 5 }, 1);
                
                stackEvaluation.Children.Add(grid);
            }
        }
    }
}
