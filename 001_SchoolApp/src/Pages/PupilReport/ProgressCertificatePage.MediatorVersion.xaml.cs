/*
 * Shows a pupil's progress certificate built partly in code. The constructor stores the mediator,
 * builds the page and puts the page itself into ProgressCertificatePageName. GetData accepts only
 * a ProgressCertificatePageViewModel, keeps it for refreshes, sends a background message and then
 * a query through the mediator, and binds the page to a new view model built from the query's
 * data. LoadDisciplineTemplate builds one discipline card from CreateMarkBorder,
 * CreateCommentEditor and styles looked up by GetStaticResource. Several bindings use the page as
 * their source, so every card can read page-level values such as SupportMarks and MarkWidth.
 */
using Microsoft.Maui.Controls.Shapes;
using SchoolApp.Base.Controls.Input;
using SchoolApp.Base.Page;
using SchoolApp.Resx;

namespace SchoolApp.Pages.PupilReport;

/// <summary>
/// Представляет страницу "Табель"
/// </summary>
public partial class ProgressCertificatePage : BasePage
{
    /// <summary>
    /// Set once in the constructor and used for both the background message and the data query.
    /// </summary>
    private readonly IMediator _mediator;

    /// <summary>
    /// Holds the last accepted parameter, and UpdateData replays it. A refresh therefore reuses
    /// this model's Id and IsAverageMarks, not the values of the model later set as BindingContext.
    /// It stays null until GetData receives a matching parameter.
    /// </summary>
    private ProgressCertificatePageViewModel _viewModel;

    /// <summary>
    /// Конструктор, устанавливает контекст и получает данные на странице
    /// </summary>
    public ProgressCertificatePage(IMediator mediator)
    {
        _mediator = mediator;
        
        InitializeComponent();
        
        SetGridProgress();

        // Bindings made in LoadDisciplineTemplate and CreateMarkBorder take this value as their
        // source, so it has to be set before those methods run.
        ProgressCertificatePageName = this;
    }

    /// <inheritdoc/>
    protected override async Task GetData(object parameter, CancellationToken cancellation)
    {
        // Null or any other parameter type returns at once and leaves both _viewModel and
        // BindingContext as they were.
        if (parameter is not ProgressCertificatePageViewModel viewModel) return;
        
        _viewModel = viewModel;
        
        // The message carries the page and the incoming view model and is sent before the query
        // runs.
        _mediator.Send(new GetDataCompletedBackgroundCertificatePageMessage(this, _viewModel));
        
        var response = await _mediator.Send(
            new GetDataProgressCertificatePageQuery(_viewModel.Id, _viewModel.IsAverageMarks), cancellation);
        
        // This check runs before BindingContext is replaced, so the page is rebound only with a
        // response that has passed it.
        response.ValidateResponseError();
        
        // A new view model is built from response.Data, separate from the parameter kept in
        // _viewModel.
        BindingContext = new ProgressCertificatePageViewModel(response.Data);
    }
    
    /// <summary>
    /// Выполняется каждый раз при обновлении/открытии страницы
    /// </summary>
    protected override async Task UpdateData() => await GetData(_viewModel);

    /// <summary>
    /// Создаёт карточку дисциплины в табеле
    /// </summary>
    private View LoadDisciplineTemplate()
    {
        var border = new Border
        {
            Margin = new Thickness(16, 8),
            BackgroundColor = Colors.White,
            Padding = new Thickness(0)
        };
        // If the key is found in neither resource dictionary, GetStaticResource returns null and
        // null is what gets set.
        border.SetValue(StyleProperty, GetStaticResource("MainBorderStyle"));

        // Row 0 holds the discipline and teacher names, row 1 the marks block, and rows 2 to 4 the
        // three comments. The Star and Auto columns push the teacher name against the right edge.
        var grid = new Grid
        {
            RowSpacing = 8,
            Margin = new Thickness(16, 8),
            ColumnSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var disciplineLabel = new Label
        {
            FontFamily = "BoldFontFamily",
            FontSize = 17,
            HorizontalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Start,
            Margin = new Thickness(0, 0, 0, 8)
        };
        // This path is relative, so it resolves against the discipline item's binding context, not
        // against the page.
        disciplineLabel.SetBinding(Label.TextProperty, "DisciplineName");
        disciplineLabel.SetValue(Label.TextColorProperty, GetStaticResource("Neutral900Color"));
        grid.Add(disciplineLabel, 0, 0);

        var teacherLabel = new Label
        {
            FontFamily = "BoldFontFamily",
            FontSize = 17,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            Margin = new Thickness(0, 0, 0, 8)
        };
        teacherLabel.SetBinding(Label.TextProperty, "TeacherFullName");
        teacherLabel.SetValue(Label.TextColorProperty, GetStaticResource("Neutral900Color"));
        grid.Add(teacherLabel, 1, 0);

        var marksLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 8
        };
        // Visibility comes from the page-level SupportMarks value, not from the item, so the marks
        // block shows or hides on every card at once.
        marksLayout.SetBinding(IsVisibleProperty, new Binding(
            "BindingContext.ProgressCertificate.CertificateDisciplinePart.SupportMarks",
            source: ProgressCertificatePageName));

        var marksGrid = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 8,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        marksGrid.Add(new Label
        {
            Text = ResourceStrings.AveragePupilPoints,
            FontFamily = "BoldFontFamily",
            FontSize = 14
        }, 0, 0);
        // The mark box sits in the Auto column, so the caption in the Star column takes the
        // remaining width.
        marksGrid.Add(CreateMarkBorder("AverageMark"), 1, 0);

        marksGrid.Add(new Label
        {
            Text = ResourceStrings.AverageClassPoint,
            FontFamily = "BoldFontFamily",
            FontSize = 14
        }, 0, 1);
        marksGrid.Add(CreateMarkBorder("ClassAverageMark"), 1, 1);

        marksLayout.Children.Add(marksGrid);

        var progressTypesLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 8
        };
        // Each discipline item supplies its own progress types, and every entry is rendered
        // through LoadProgressTypeTemplate.
        progressTypesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "CertificateDisciplineProgressTypes");
        BindableLayout.SetItemTemplate(progressTypesLayout, new DataTemplate(LoadProgressTypeTemplate));
        marksLayout.Children.Add(progressTypesLayout);

        grid.Add(marksLayout, 0, 1);
        // Spanning both columns lets the marks block use the full card width under the header row.
        Grid.SetColumnSpan(marksLayout, 2);

        // Each editor already spans both columns because CreateCommentEditor sets that before
        // returning it.
        grid.Add(CreateCommentEditor(ResourceStrings.Strengths, "Comment1"), 0, 2);
        grid.Add(CreateCommentEditor(ResourceStrings.DevelopmentZones, "Comment2"), 0, 3);
        grid.Add(CreateCommentEditor(ResourceStrings.StepsNeededForImprovement, "Comment3"), 0, 4);

        border.Content = grid;

        return border;
    }

    /// <summary>
    /// Создаёт рамку с оценкой
    /// </summary>
    private Border CreateMarkBorder(string markPath)
    {
        var markBorder = new Border
        {
            BackgroundColor = Colors.White
        };
        markBorder.SetValue(Border.StrokeProperty, GetStaticResource("Neutral900Color"));
        markBorder.SetValue(StyleProperty, GetStaticResource("MainBorderStyle"));
        markBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
        markBorder.Padding = new Thickness(4);
        // Every mark box binds its width to the page's MarkWidth, so all boxes on all cards share
        // one width.
        markBorder.SetBinding(WidthRequestProperty, new Binding("BindingContext.MarkWidth", source: ProgressCertificatePageName));
        markBorder.HorizontalOptions = LayoutOptions.End;

        var markLabel = new Label
        {
            FontFamily = "BoldFontFamily",
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        };
        // markPath resolves against the inherited item context. For example, "ClassAverageMark"
        // reads that property from the discipline item.
        markLabel.SetBinding(Label.TextProperty, markPath);
        markLabel.SetValue(Label.TextColorProperty, GetStaticResource("Neutral900Color"));

        markBorder.Content = markLabel;

        return markBorder;
    }

    /// <summary>
    /// Создаёт поле комментария учителя, доступное только для чтения
    /// </summary>
    private static EditorView CreateCommentEditor(string title, string commentPath)
    {
        var editor = new EditorView();
        // The column span is stored on the editor as an attached value, and the grid applies it
        // when the editor is added later.
        Grid.SetColumnSpan(editor, 2);
        editor.SetValue(EditorView.TitleProperty, title);
        editor.SetBinding(EditorView.TextProperty, commentPath);
        // A disabled editor shows the bound comment without allowing edits.
        editor.SetValue(EditorView.IsEnabledProperty, false);

        return editor;
    }

    /// <summary>
    /// Получает ресурс по ключу из ресурсов страницы или приложения
    /// </summary>
    private object GetStaticResource(string key)
    {
        // Page resources are checked first, so a page key hides an application key with the same
        // name.
        if (Resources.TryGetValue(key, out var value)) return value;

        // The ?. operator and the comparison with true give null when Application.Current is null
        // or the key is missing there.
        return Application.Current?.Resources.TryGetValue(key, out var appValue) == true ? appValue : null;
    }
}
