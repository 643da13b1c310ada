/*
 * Builds a popup that lays out a pupil's evaluation report as rows of labels, which are created in
 * code and stacked into stackEvaluation under a header grid. The constructor builds every row from
 * the view model before binding it, then gives the view model an action that closes the popup.
 * Rows are added in a fixed order: the general characteristics section for the discipline with ID
 * -1, then each discipline with ID 0 or above with its evaluations and comment, then the overall
 * comment.
 */
using SchoolApp.Base;
using SchoolApp.Shared.Models;
using Mopups.Services;

namespace SchoolApp.Pages.PupilReport;

public partial class PupilEvaluationPopupPage : Base.Popups.BasePopupPage
{
    /// <summary>
    /// Set in the constructor to a fortieth of App.ScreenWidth, so a width of 400 gives 10.
    /// </summary>
    double size;
    public PupilEvaluationPopupPage(PupilEvaluationPopupViewModel viewModel)
	{
        InitializeComponent();
        size = App.ScreenWidth / 40;

        // Rows are read straight from the view model's lists here and not through bindings, so
        // they reflect the data at construction and do not change if the lists change later.
        initGrids(viewModel);

        BindingContext = viewModel;

        // Lets the view model close the popup without holding the page; PopAsync removes whichever
        // popup is topmost on the Mopups stack.
        viewModel.CloseAction = async () =>
        {
            await MopupService.Instance.PopAsync();
        };
    }

    /// <summary>
    /// Adds one grid per row to stackEvaluation, so calling it more than once would append
    /// duplicate rows.
    /// </summary>
    void initGrids(PupilEvaluationPopupViewModel viewModel)
    {
        //Komponentlər
        //Xarakteristika
        gridEvaluationHeader.ColumnDefinitions = new ColumnDefinitionCollection()
        {
            new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) },
            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
        };

        #region Define the first row (Header)
        gridEvaluationHeader.Add(new Label
        {
            Text = Resx.ResourceStrings.Characteristic,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Start,
            TextColor = (Color)Application.Current.Resources["Neutral900Color"],
            Margin = 3,
        }, 0, 0);
        gridEvaluationHeader.Add(new Label
        {
            Text = Resx.ResourceStrings.Value,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = (Color)Application.Current.Resources["Neutral900Color"],
            Margin =  new Thickness(5, 3),
        }, 1, 0);
        #endregion

        #region Ümumi xarakteristika

        // The discipline with ID -1 stands for the general characteristics and is used only for
        // its title; without it, or with a null or empty ReportGeneralList, the whole section is
        // left out.
        var generalDiscipline = viewModel.DisciplineList.Where(x => x.ID == -1).FirstOrDefault();
        if (generalDiscipline != null && viewModel.Model.ReportGeneralList!=null && viewModel.Model.ReportGeneralList.Any())
        {
            var disciplineView = new Grid { BackgroundColor = (Color)Application.Current.Resources["Primary50Color"], };
            disciplineView.Children.Add(new Label { Text = generalDiscipline.Name, FontSize = 12, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["Neutral700Color"], Margin = 3 });

            stackEvaluation.Children.Add(disciplineView);

            // Each general entry shows its Name on the left and its Text on the right, both
            // word-wrapped.
            foreach (var report in viewModel.Model.ReportGeneralList)
            {
                var reportView = new Grid() { ColumnSpacing = 0, RowSpacing = 0 };
                //Columnlar
                reportView.ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) },
                        new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                    };

                reportView.Add(new Label { Text = report.Name, FontSize = 10, HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start, TextColor = (Color)Application.Current.Resources["Neutral700Color"], Margin = 5, LineBreakMode = LineBreakMode.WordWrap }, 0, 0);
                reportView.Add(new Label { Text = report.Text, FontSize = 10, HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start, TextColor = (Color)Application.Current.Resources["Neutral700Color"], Margin = 5, LineBreakMode = LineBreakMode.WordWrap }, 1,  0);

                stackEvaluation.Children.Add(reportView);
            }
        }
        #endregion


        // ID -1 is left out here because the block above already drew it.
        foreach (var discipline in viewModel.DisciplineList.Where(x=>x.ID>=0))
        {

            // For discipline 3 this takes evaluations with DisciplineID 3, and discipline 0 takes
            // those with no DisciplineID. The query is lazy, so it runs once for Any and again for
            // the foreach.
            var pupilEvaluationList = viewModel.Model.PupilEvaluationList.Where(x => (discipline.ID != 0 && x.DisciplineID == discipline.ID) || (discipline.ID == 0 && !x.DisciplineID.HasValue));

            // A discipline with no matching evaluations gets no header band and no comment, even
            // if ReportDisciplineList holds a comment for it.
            if (pupilEvaluationList.Any())
            {

                var disciplineView = new Grid { BackgroundColor = (Color)Application.Current.Resources["Primary50Color"], };
                disciplineView.Children.Add(new Label { Text = discipline.Name, FontSize = 12, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["Neutral700Color"], Margin = 3 });

                stackEvaluation.Children.Add(disciplineView);

                foreach (var evaluation in pupilEvaluationList)
                {
                    // An evaluation whose EvaluationTypeID matches no type gets no row, yet the
                    // discipline header above it is still shown.
                    var evaluationType = viewModel.EvaluationTypeList.Where(x => x.ID == evaluation.EvaluationTypeID).FirstOrDefault()?.Name;
                    if (evaluationType != null)
                    {
                        var evaluationView = new Grid() { ColumnSpacing = 0, RowSpacing = 0 };
                        //Columnlar
                        evaluationView.ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                        };

                        evaluationView.Add(new Label { Text = evaluation.Name, FontSize = 10, HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start, TextColor = (Color)Application.Current.Resources["Neutral700Color"], Margin = 5, LineBreakMode = LineBreakMode.WordWrap }, 0, 0);
                        // The value is centred and drawn in Primary400Color, so it stands apart
                        // from the name column.
                        evaluationView.Add(new Label { Text = evaluationType, FontSize = 10, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = (Color)Application.Current.Resources["Primary400Color"], Margin = 5, LineBreakMode = LineBreakMode.WordWrap }, 1, 0);

                        stackEvaluation.Children.Add(evaluationView);
                    }
                }

                /////Şərh
                var disciplineComment = viewModel.Model.ReportDisciplineList.Where(x => x.DisciplineID == discipline.ID).FirstOrDefault()?.Comment ?? string.Empty;
                // Uses the first ReportDisciplineList entry with this DisciplineID; a missing
                // entry or a null Comment becomes an empty string, and then no comment row is
                // added.
                if (!string.IsNullOrEmpty(disciplineComment))
                {

                    var commentView = new Grid();

                    // A single label with spans puts the bold comment caption, a separator and the
                    // comment text on one wrapping line.
                    commentView.Children.Add(new Label
                    {
                        FormattedText = new FormattedString()

                        {
                            Spans = {
                                new Span{ Text=$"{Resx.ResourceStrings.Comment}", FontAttributes=FontAttributes.Bold, FontSize=11 },
                                new Span { Text=" : "},
                                new Span{Text=disciplineComment}
                            }
                        },
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        TextColor = (Color)Application.Current.Resources["Neutral700Color"],
                        Margin = 5
                    });

                    stackEvaluation.Children.Add(commentView);
                }
            }
        }

        #region Şərh

        // The overall comment gets a header band and a text row only when it is non-empty, and it
        // always comes last in the stack.
        if (!string.IsNullOrEmpty(viewModel.Model?.Comment))
        {
            var commentView = new Grid { BackgroundColor = (Color)Application.Current.Resources["Primary50Color"], Margin = new Thickness(0, 5, 0, 5) };
            commentView.Children.Add(new Label { Text = $"{Resx.ResourceStrings.Comment}", FontSize = 12, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["Neutral700Color"], Margin = 3 });

            stackEvaluation.Children.Add(commentView);

            //Comment
            var evaluationView = new Grid();


            evaluationView.Children.Add(new Label
            {
                Text = viewModel.Model.Comment,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["Neutral700Color"],
                Margin = 5
            });

            stackEvaluation.Children.Add(evaluationView);
        }
        #endregion
    }
}
