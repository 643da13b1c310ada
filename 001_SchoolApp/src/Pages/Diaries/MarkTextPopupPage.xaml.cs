/*
 * Builds a popup whose grid holds one bordered button per model in the view model, laid out in
 * rows of ViewRowsNumber items, and each button passes its model to SelectItemCommand. Initialize
 * splits the models with Batch, adds one auto-height row per batch and star-width columns, then
 * places the buttons. When a row is shorter than ViewRowsNumber, its last button is widened to the
 * end of the row. A separate image handler sizes images from a fraction of the screen width.
 */
using SchoolApp.Base.Popups;
using Syncfusion.Maui.Buttons;


namespace SchoolApp.Pages.Diaries;

public partial class MarkTextPopupPage : BasePopupPage
{
    /// <summary>
    /// One fortieth of the screen width, set in the constructor; images become 1.8 times this, so a
    /// 400-wide screen gives 10 and 18-unit images.
    /// </summary>
    private double size;
    private readonly MarkTextViewModel _ViewModel;

    public MarkTextPopupPage(MarkTextViewModel viewModel)
	{
		InitializeComponent();
		// Set before Initialize runs, because Initialize reads _ViewModel for the models, row
		// length and colours.
		this.BindingContext = _ViewModel = viewModel;

        size = App.ScreenWidth / 40;
		this.Initialize();
    }

	public void Initialize()
	{
        // Both collections are replaced, so the rows and columns come only from the batches built
        // below.
        ButtonsGrid.ColumnDefinitions = new ColumnDefinitionCollection();
        ButtonsGrid.RowDefinitions = new RowDefinitionCollection();

        // ViewRowsNumber is the number of items per row; for example, 7 models with 3 give batches
        // of 3, 3 and 1.
        List<List<MarkTextItemModel>> batches = Batch<MarkTextItemModel>(_ViewModel.Models, _ViewModel.ViewRowsNumber);

        foreach (var b in batches)
        {
            ButtonsGrid.RowDefinitions.Add(new RowDefinition()
            {
                Height = GridLength.Auto
            });
        }

        // With no models, a single star column is still added so the grid has a column.
        if (batches.Select(x => x.Count()).Any())
        {
            for (int c = 0; c < batches.Select(x => x.Count()).Max(); c++)
            {
                ButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            }
        }
        else
        {
            ButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
        }

        for (int rowIndex = 0; rowIndex < batches.Count; rowIndex++)
        {
            int columnCount = batches[rowIndex].Count();
            // Only the final batch can hold fewer than ViewRowsNumber items.
            bool isLieignLastColumn = columnCount < _ViewModel.ViewRowsNumber;

            for (int colIndex = 0; colIndex < columnCount; colIndex++)
            {
                int columnSpan;
                if (isLieignLastColumn && colIndex + 1 == columnCount)
                {
                    // The last button spans the leftover columns plus its own; for example, with 3
                    // per row, a lone item spans 3 and the second of two spans 2.
                    columnSpan = _ViewModel.ViewRowsNumber - columnCount + 1;
                }
                else
                {
                    columnSpan = 1;
                }

                MarkTextItemModel model = batches[rowIndex][colIndex];
                SfButton button = new SfButton()
                {
                    Command = _ViewModel.SelectItemCommand,
                    CommandParameter = batches[rowIndex][colIndex],
                    Margin = new Thickness(5),
                    StrokeThickness = 2,
                    CornerRadius = 5,
                    Stroke = _ViewModel.MarkColor,
                    Background = (Color)Application.Current.Resources["PageBackgroundColor"],
                    Content = new DataTemplate(() =>
                    {
                        // The DataTemplate factory runs after the loops, so it reads the model taken
                        // in its own iteration; rowIndex and colIndex are shared and hold their final
                        // values by then.
                        Label item = new Label()
                        {
                            Text = model.MarkTypeValueName,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.WordWrap,
                            WidthRequest = model.Width,
                            Margin = new Thickness(0, 5),
                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                        };

                        return item;
                    }),

                };

                // Grid placement is set through attached properties on the button itself.
                button.SetValue(Grid.RowProperty, rowIndex);
                button.SetValue(Grid.RowSpanProperty, 1);
                button.SetValue(Grid.ColumnProperty, colIndex);
                button.SetValue(Grid.ColumnSpanProperty, columnSpan);

                ButtonsGrid.Children.Add(button);
            }
        }
    }

    /// <summary>
    /// Consecutive items share the integer quotient index / maxItems, so each group keeps input
    /// order. An empty input gives an empty list, and a maxItems of zero throws
    /// DivideByZeroException when ToList runs.
    /// </summary>
    public List<List<T>> Batch<T>(IEnumerable<T> items, int maxItems)
    {
        return items.Select((item, inx) => new { item, inx })
                    .GroupBy(x => x.inx / maxItems)
                    .Select(g => g.Select(x => x.item).ToList())
                    .ToList();
    }

    /// <summary>
    /// Both sides get the same value, so the image is square.
    /// </summary>
    private void CustomImage_MeasureInvalidated(object sender, EventArgs e)
    {
        (sender as Base.Controls.CustomImage).WidthRequest = size * 1.8;
        (sender as Base.Controls.CustomImage).HeightRequest = size * 1.8;
    }
}
