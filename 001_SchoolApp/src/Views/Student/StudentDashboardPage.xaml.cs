/*
 * Builds a card view in code: a fixed-width frame holding a vertical stack of four labels bound to
 * a CircularModel's title, date text, author and description. Styles and colors are looked up by
 * key, first in the page's resources and then in the application's.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Models;

namespace SchoolApp.Views.Student;

public partial class StudentDashboardPage : global::Microsoft.Maui.Controls.ContentPage
{
    /// <summary>
    /// Creates a new frame on every call. The bindings name no source, so they resolve against the
    /// frame's binding context.
    /// </summary>
    object LoadDataTemplate()
    {
        var frame = new Frame
        {
            WidthRequest = 220d,
            Margin = new Thickness(0, 0, 12, 0),
            Style = FindStaticResource("CardFrame") as Style
        };

        var stack = new VerticalStackLayout
        {
            Spacing = 6d
        };

        var titleLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 14d
        };
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(CircularModel.Title)));
        titleLabel.TextColor = FindStaticResource("TextPrimary") as Color;
        titleLabel.LineBreakMode = LineBreakMode.TailTruncation;
        // Text longer than two lines is cut with a trailing ellipsis. The description label below
        // follows the same rule.
        titleLabel.MaxLines = 2;
        stack.Add(titleLabel);

        var dateLabel = new Label();
        dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(CircularModel.CreatedDateText)));
        dateLabel.Style = FindStaticResource("HintLabel") as Style;
        stack.Add(dateLabel);

        var authorLabel = new Label();
        authorLabel.SetBinding(Label.TextProperty, new Binding(nameof(CircularModel.CreatedBy)));
        authorLabel.Style = FindStaticResource("MutedLabel") as Style;
        stack.Add(authorLabel);

        var descriptionLabel = new Label();
        descriptionLabel.SetBinding(Label.TextProperty, new Binding(nameof(CircularModel.Description)));
        descriptionLabel.Style = FindStaticResource("MutedLabel") as Style;
        descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
        descriptionLabel.MaxLines = 2;
        stack.Add(descriptionLabel);

        frame.Content = stack;
        return frame;
    }

    private object FindStaticResource(string key)
    {
        // Page resources are checked first, so a page key overrides an application key with the
        // same name.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        // When this returns null, the callers' "as" casts also give null, so the property keeps
        // its default.
        return null;
    }
}
