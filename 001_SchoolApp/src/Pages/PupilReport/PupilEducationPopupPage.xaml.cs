/*
 * Builds a popup that shows a pupil's education report as two-column grids created in code rather
 * than in markup. The constructor binds the view model, gives it a way to close the popup, and
 * then calls InitGrids to fill the header grid and two stacks. InitGrids walks the view model's
 * general groups and then its disciplines. For each one it adds a bold title row, followed by one
 * name/value row per characteristic. Each value is looked up by ID in the global score values of
 * the model's discipline data, and shows "-" when that data is null or no entry has the ID.
 */
using System.Linq;
using SchoolApp.Base.Popups;
using SchoolApp.Resx;
using SchoolApp.ViewModels.PupilReport;

namespace SchoolApp.Pages.PupilReport;

public partial class PupilEducationPopupPage : BasePopupPage
{
    public PupilEducationPopupPage(PupilEducationPopupViewModel viewModel)
    {
        // InitializeComponent sets up gridEvaluationHeader, stackGeneralData and
        // stackDisciplineData, so it must run before InitGrids uses them.
        InitializeComponent();
        BindingContext = viewModel;

        // The view model can call CloseAction to dismiss the popup. PopAsync removes the topmost
        // popup on the Mopups stack.
        viewModel.CloseAction = async () => await Mopups.Services.MopupService.Instance.PopAsync();

        // InitGrids runs only once, here, so the rows match the view model's collections at
        // construction time. Items added or removed later are not shown.
        InitGrids(viewModel);
    }

    private void InitGrids(PupilEducationPopupViewModel viewModel)
    {
        // The 2:1 star ratio splits the width between name and value, so 300 units becomes 200 and
        // 100. The row grids below use the same ratio, which keeps their columns lined up under
        // this header.
        gridEvaluationHeader.ColumnDefinitions = new ColumnDefinitionCollection
        {
            new ColumnDefinition { Width = new(2, GridUnitType.Star) },
            new ColumnDefinition { Width = new(1, GridUnitType.Star) }
        };
        
        #region Grid Header
        
        // The second argument of Add is the column index, so this label goes in column 0, row 0.
        gridEvaluationHeader.Add(new Label
            {
                Text = ResourceStrings.Characteristic,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color) Application.Current!.Resources["Neutral900Color"],
                Margin = new(10, 3)
            }, 0
        );
        
        gridEvaluationHeader.Add(new Label
        {
            Text = ResourceStrings.Value,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = (Color) Application.Current!.Resources["Neutral900Color"],
            Margin = new(5, 3)
        }, 1);

        #endregion

        #region General Groups

        // Each group adds a title grid plus one row per characteristic, so a group with three
        // characteristics appends four children to stackGeneralData.
        foreach (var generalGroup in viewModel.GeneralGroups)
        {
            // This grid has no column definitions, so its single cell spans the full width and the
            // title label is centered across it.
            var grid = new Grid { BackgroundColor = (Color)Application.Current!.Resources["Primary50Color"] };
            grid.Children.Add(new Label
            {
                Text = generalGroup.Name,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color) Application.Current!.Resources["Neutral700Color"],
            });
            
            stackGeneralData.Children.Add(grid);
            
            foreach (var characteristic in generalGroup.CharacteristicGroupValues)
            {
                var characteristicGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new(2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new(1, GridUnitType.Star) }
                    }
                };

                // TailTruncation keeps a long name on one line with an ellipsis instead of
                // wrapping it.
                characteristicGrid.Add(new Label
                {
                    Text = characteristic.Name,
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color) Application.Current!.Resources["Neutral700Color"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new(5)
                }, 0);
                
                // If DisciplineData is null, or FirstOrDefault finds no entry with a matching ID,
                // ?.Name yields null and ?? gives "-". For example, an ID of 5 against entries
                // with IDs 1 to 4 displays "-".
                var scoreValue =  viewModel.Model.DisciplineData?.GlobalScoreValues.FirstOrDefault(x => x.ID == characteristic.GlobalScoreValueID)?.Name ?? "-";
                characteristicGrid.Add(new Label
                {
                    Text = scoreValue,
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color) Application.Current!.Resources["Primary400Color"],
                    Margin = new(5)
                }, 1);
                
                stackGeneralData.Children.Add(characteristicGrid);
            }
        }

        #endregion

        #region Disciplines
        // Each discipline appends a title grid, a general score row, then one row per
        // characteristic, so a discipline with two characteristics adds four children to
        // stackDisciplineData.
        foreach (var discipline in viewModel.Disciplines)
        {
            var disciplineGrid = new Grid { BackgroundColor = (Color)Application.Current!.Resources["Primary50Color"] };
            disciplineGrid.Children.Add(new Label
            {
                Text = discipline.Name, 
                FontSize = 14, 
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color) Application.Current!.Resources["Neutral700Color"],
            });
            
            stackDisciplineData.Children.Add(disciplineGrid);

            // The discipline's overall value comes from its GeneralScoreValueID and uses the same
            // lookup table and "-" fallback as the characteristic rows.
            var scoreValue =  viewModel.Model.DisciplineData?.GlobalScoreValues.FirstOrDefault(x => x.ID == discipline.GeneralScoreValueID)?.Name ?? "-";
            
            var generalValueGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new(1, GridUnitType.Star) }
                }
            };
            
            // The row label comes from ResourceStrings, so it follows the app's localized text
            // rather than discipline data.
            generalValueGrid.Add(new Label
            {
                Text = ResourceStrings.GeneralScore,
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color) Application.Current!.Resources["Neutral700Color"],
                Margin = new(5)
            }, 0);
                
            generalValueGrid.Add(new Label
            {
                Text = scoreValue,
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color) Application.Current!.Resources["Primary400Color"],
                Margin = new(5)
            }, 1);
                
            stackDisciplineData.Children.Add(generalValueGrid);

            foreach (var characteristic in discipline.Characteristics)
            {
                var characteristicGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new(2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new(1, GridUnitType.Star) }
                    }
                };

                characteristicGrid.Add(new Label
                {
                    Text = characteristic.Name,
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color) Application.Current!.Resources["Neutral700Color"],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new(5)
                }, 0);
                
                // The name scoreValue2 is needed because scoreValue is already declared in the
                // enclosing loop body, and C# forbids reusing that name in this nested scope. Here
                // the ID is the characteristic's ScoreValueID.
                var scoreValue2 =  viewModel.Model.DisciplineData?.GlobalScoreValues.FirstOrDefault(x => x.ID == characteristic.ScoreValueID)?.Name ?? "-";
                characteristicGrid.Add(new Label
                {
                    Text = scoreValue2,
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color) Application.Current!.Resources["Primary400Color"],
                    Margin = new(5)
                }, 1);
                
                // The characteristic rows are appended after the discipline's title and general
                // score rows, which keeps each discipline's rows together in the stack.
                stackDisciplineData.Children.Add(characteristicGrid);
            }
        }

        #endregion
    }
}
