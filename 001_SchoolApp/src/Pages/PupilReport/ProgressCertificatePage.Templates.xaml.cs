/*
 * Builds in code the views that the certificate page shows in its lists. These are progress-type
 * cards with a read-only description, a caption header and a teacher-comment footer for that list,
 * and discipline cards. Each discipline card holds the teacher name, optional averages, nested
 * progress-type rows and three comment fields. Item views bind by relative paths to the item each
 * template receives. Mark widths, the marks section's visibility and the footer comment bind
 * through a BindingContext path on the page or on ProgressCertificatePageName, so they follow
 * page-level data instead. Colours and styles are looked up by key, first on the page and then in
 * application resources.
 */
#nullable disable
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls.Input;
using SchoolApp.Resx;

namespace SchoolApp.Pages.PupilReport;

/// <summary>
/// Страница сертификата об успеваемости
/// </summary>
public partial class ProgressCertificatePage : Base.Page.BasePage
{
    /// <summary>
    /// Returns a template rather than a view, so its factory runs once per item and each item gets
    /// its own card: name and mark box on row 0, description spanning both columns on row 1.
    /// </summary>
    private DataTemplate CreateProgressTypeTemplate()
    {
        return new DataTemplate(() =>
        {
            var card = new Border
            {
                Margin = new Thickness(16, 8),
                BackgroundColor = Colors.White,
                Padding = new Thickness(0)
            };
            // Values set locally above, such as the margin and white background, keep priority
            // over this style's setters, so the style only supplies what is not set here.
            card.Style = (Style)FindStaticResource("MainBorderStyle");

            var grid = new Grid
            {
                RowSpacing = 8,
                Margin = new Thickness(8)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star column gives the name all remaining width, while the auto column shrinks to
            // the mark box.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var nameLabel = new Label
            {
                FontFamily = "BoldFontFamily",
                FontSize = 14
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            // Relative paths like this one resolve against the item the template is applied to.
            nameLabel.SetBinding(Label.TextProperty, "ProgressTypeName");
            nameLabel.SetValue(Label.TextColorProperty, FindStaticResource("Neutral900Color"));
            grid.Children.Add(nameLabel);

            var markBorder = new Border
            {
                BackgroundColor = Colors.White
            };
            Grid.SetRow(markBorder, 0);
            Grid.SetColumn(markBorder, 1);
            markBorder.SetValue(Border.StrokeProperty, FindStaticResource("Neutral900Color"));
            markBorder.Padding = new Thickness(4);
            // The source is the page itself, so this reads MarkWidth from the page's binding
            // context, not from the item. Every mark box bound this way gets the same width, which
            // keeps marks lined up across cards.
            markBorder.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.MarkWidth", source: this));
            markBorder.Style = (Style)FindStaticResource("MainBorderStyle");
            markBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };

            var markLabel = new Label
            {
                FontFamily = "BoldFontFamily",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            markLabel.SetBinding(Label.TextProperty, "ProgressTypeMark");
            markLabel.SetValue(Label.TextColorProperty, FindStaticResource("Neutral900Color"));
            markBorder.Content = markLabel;
            grid.Children.Add(markBorder);

            var descriptionEditor = new EditorView();
            Grid.SetRow(descriptionEditor, 1);
            Grid.SetColumn(descriptionEditor, 0);
            Grid.SetColumnSpan(descriptionEditor, 2);
            descriptionEditor.SetBinding(EditorView.TextProperty, "ProgressTypeDescription");
            // Disabling the editor makes it display-only, so the bound description cannot be
            // changed from this card.
            descriptionEditor.SetValue(EditorView.IsEnabledProperty, false);
            grid.Children.Add(descriptionEditor);

            card.Content = grid;
            return card;
        });
    }

    /// <summary>
    /// Header of the skills list: the caption above the progress type cards.
    /// </summary>
    private View LoadProgressTypeHeaderTemplate()
    {
        // The caption is a fixed resource string with no binding, so it does not depend on the
        // certificate data.
        var label = new Label
        {
            Text = ResourceStrings.SkillsAndAbilitiesDescription,
            FontFamily = "BoldFontFamily",
            FontSize = 17,
            Margin = new Thickness(16, 8)
        };
        label.SetValue(Label.TextColorProperty, FindStaticResource("Neutral900Color"));
        return label;
    }

    /// <summary>
    /// Footer of the skills list: the teacher's comment on the whole part, read-only.
    /// </summary>
    private View LoadProgressTypeFooterTemplate()
    {
        var editor = new EditorView { Margin = new Thickness(16, 8) };
        editor.SetValue(EditorView.TitleProperty, ResourceStrings.TeacherComment);
        // The path starts at the BindingContext of ProgressCertificatePageName, so the footer
        // shows the comment of the whole progress-type part rather than that of any one item.
        editor.SetBinding(EditorView.TextProperty, new Binding("BindingContext.ProgressCertificate.CertificateProgressTypePart.TeacherComment", source: ProgressCertificatePageName));
        editor.SetValue(EditorView.IsEnabledProperty, false);
        return editor;
    }

    /// <summary>
    /// One progress type inside a discipline card: its name and its mark.
    /// </summary>
    private View LoadProgressTypeTemplate()
    {
        // This is the compact row used inside discipline cards. Unlike the standalone card it has
        // no description and declares no rows, so both children share the single implicit row.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        var nameLabel = new Label
        {
            FontFamily = "BoldFontFamily",
            FontSize = 14
        };
        nameLabel.SetBinding(Label.TextProperty, "ProgressTypeName");
        // Grid.Add takes the column before the row, so the name lands in column 0 and the mark box
        // in column 1 of row 0.
        grid.Add(nameLabel, 0, 0);
        grid.Add(CreateMarkBorder("ProgressTypeMark"), 1, 0);
        return grid;
    }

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
        border.SetValue(StyleProperty, FindStaticResource("MainBorderStyle"));

        // Five auto rows: row 0 holds the discipline and teacher names side by side, row 1 the
        // marks section, and rows 2 to 4 the three comment editors. Every row after row 0 spans
        // both columns.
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
        disciplineLabel.SetBinding(Label.TextProperty, "DisciplineName");
        disciplineLabel.SetValue(Label.TextColorProperty, FindStaticResource("Neutral900Color"));
        grid.Add(disciplineLabel, 0, 0);

        // The teacher name sits in the auto column and aligns to its end, so it keeps to the right
        // edge while the discipline name takes the rest.
        var teacherLabel = new Label
        {
            FontFamily = "BoldFontFamily",
            FontSize = 17,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            Margin = new Thickness(0, 0, 0, 8)
        };
        teacherLabel.SetBinding(Label.TextProperty, "TeacherFullName");
        teacherLabel.SetValue(Label.TextColorProperty, FindStaticResource("Neutral900Color"));
        grid.Add(teacherLabel, 1, 0);

        var marksLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 8
        };
        // Visibility follows SupportMarks of the discipline part, read through the binding context
        // of ProgressCertificatePageName. The averages and the progress-type rows therefore show
        // or hide together, in the same way for every discipline card.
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

        // These captions are fixed resource strings, while the marks beside them bind to
        // AverageMark and ClassAverageMark on the discipline item.
        marksGrid.Add(new Label
        {
            Text = ResourceStrings.AveragePupilPoints,
            FontFamily = "BoldFontFamily",
            FontSize = 14
        }, 0, 0);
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
        // The item's CertificateDisciplineProgressTypes list drives the rows. BindableLayout
        // creates one child per element and gives it that element as binding context, so the
        // relative paths in LoadProgressTypeTemplate resolve against it.
        progressTypesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "CertificateDisciplineProgressTypes");
        // Passing the method group makes the DataTemplate call LoadProgressTypeTemplate for each
        // element, so each row gets fresh view instances.
        BindableLayout.SetItemTemplate(progressTypesLayout, new DataTemplate(LoadProgressTypeTemplate));
        marksLayout.Children.Add(progressTypesLayout);

        grid.Add(marksLayout, 0, 1);
        // Column span is an attached property, so setting it after Add still applies, and the
        // marks block spans both columns.
        Grid.SetColumnSpan(marksLayout, 2);

        // Comment1, Comment2 and Comment3 map in order to strengths, development zones and steps
        // for improvement. The helper already sets a span of two, so only column 0 is passed here.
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
        // This one box serves progress-type marks and both averages; markPath is a path relative
        // to the caller's binding context.
        var markBorder = new Border
        {
            BackgroundColor = Colors.White
        };
        markBorder.SetValue(Border.StrokeProperty, FindStaticResource("Neutral900Color"));
        markBorder.SetValue(StyleProperty, FindStaticResource("MainBorderStyle"));
        markBorder.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
        markBorder.Padding = new Thickness(4);
        // The width comes from MarkWidth on the binding context of ProgressCertificatePageName, so
        // all boxes made here share one width. End alignment keeps each box at the right of its
        // auto column.
        markBorder.SetBinding(WidthRequestProperty, new Binding("BindingContext.MarkWidth", source: ProgressCertificatePageName));
        markBorder.HorizontalOptions = LayoutOptions.End;

        var markLabel = new Label
        {
            FontFamily = "BoldFontFamily",
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        };
        markLabel.SetBinding(Label.TextProperty, markPath);
        markLabel.SetValue(Label.TextColorProperty, FindStaticResource("Neutral900Color"));

        markBorder.Content = markLabel;

        return markBorder;
    }

    /// <summary>
    /// Создаёт поле комментария учителя, доступное только для чтения
    /// </summary>
    private static EditorView CreateCommentEditor(string title, string commentPath)
    {
        var editor = new EditorView();
        // The span is set before the caller adds the editor at a column and row, and Add leaves it
        // untouched, so every comment editor spans both columns.
        Grid.SetColumnSpan(editor, 2);
        editor.SetValue(EditorView.TitleProperty, title);
        editor.SetBinding(EditorView.TextProperty, commentPath);
        editor.SetValue(EditorView.IsEnabledProperty, false);

        return editor;
    }

    /// <summary>
    /// Looks in the page's own resources first and only then in Application.Current.Resources, so a
    /// page-level entry overrides an application-wide one with the same key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        // The null check covers a page with no resource dictionary of its own, in which case the
        // lookup goes straight to the application.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current.Resources[key];
    }
}
