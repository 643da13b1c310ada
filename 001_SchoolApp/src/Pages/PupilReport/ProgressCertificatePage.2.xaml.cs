#nullable disable
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls.Input;

namespace SchoolApp.Pages.PupilReport;

/// <summary>
/// Страница сертификата об успеваемости
/// </summary>
public partial class ProgressCertificatePage : Base.Page.BasePage
{
    private DataTemplate CreateProgressTypeTemplate()
    {
        // The factory runs once per rendered card, so each card gets its own controls.
        return new DataTemplate(() =>
        {
            var card = new Border
            {
                Margin = new Thickness(16, 8),
                BackgroundColor = Colors.White,
                Padding = new Thickness(0)
            };
            // The shared style is set after the initializer, so any values the style also sets are
            // overridden by these local ones, not the other way round.
            card.Style = (Style)FindStaticResource("MainBorderStyle");

            var grid = new Grid
            {
                RowSpacing = 8,
                Margin = new Thickness(8)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Auto width lets the mark column take the badge's requested width while the name
            // column fills what is left.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var nameLabel = new Label
            {
                FontFamily = "BoldFontFamily",
                FontSize = 14
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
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
            // Source is the page, not the item, so every card's mark badge reads the same
            // page-level MarkWidth and the marks line up in one column; binding to the item
            // context would look up MarkWidth on each progress-type row instead.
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
            // Disabled so the description stays read-only on the card.
            descriptionEditor.SetValue(EditorView.IsEnabledProperty, false);
            grid.Children.Add(descriptionEditor);

            card.Content = grid;
            return card;
        });
    }

    /// <summary>
    /// Looks in the page's own resources first, then falls back to the application dictionary; an
    /// unknown key in both throws from the indexer rather than returning null.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current.Resources[key];
    }
}
