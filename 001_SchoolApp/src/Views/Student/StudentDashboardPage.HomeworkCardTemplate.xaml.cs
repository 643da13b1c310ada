/*
 * Builds, in code, the visual tree for one homework card: a frame holding a two-column grid, with
 * a subject-initial badge on the left and the subject, description and due date stacked on the
 * right. Styles and colours come from FindTemplateResource, which looks in the page's resources
 * and then the application's, so those keys must exist before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Models;

namespace SchoolApp.Views.Student
{
    public partial class StudentDashboardPage : ContentPage
    {
        /// <summary>
        /// Each call creates a new, unshared set of views whose bindings resolve against whatever
        /// binding context the returned frame receives, so each displayed item needs its own call.
        /// </summary>
        object LoadDataTemplate()
        {
            var cardFrame = new Frame();
            cardFrame.SetValue(VisualElement.StyleProperty, FindTemplateResource("CardFrame"));

            var grid = new Grid();
            // The Auto column sizes to the 48-unit badge plus its 12-unit right margin, 60 units
            // in all, and the Star column takes whatever width remains.
            grid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star));

            var initialFrame = new Frame();
            Grid.SetColumn(initialFrame, 0);
            initialFrame.SetValue(VisualElement.BackgroundColorProperty, FindTemplateResource("PrimarySoftTint"));
            initialFrame.SetValue(Frame.BorderColorProperty, FindTemplateResource("BorderColor"));
            initialFrame.CornerRadius = 8f;
            initialFrame.WidthRequest = 48d;
            initialFrame.HeightRequest = 48d;
            initialFrame.HasShadow = false;
            initialFrame.Padding = new Thickness(0d);
            initialFrame.Margin = new Thickness(0d, 0d, 12d, 0d);

            var initialLabel = new Label();
            // Using nameof ties the binding paths to HomeworkModel members, so renaming one of
            // them fails at compile time instead of leaving an empty label.
            initialLabel.SetBinding(Label.TextProperty, nameof(HomeworkModel.SubjectInitial));
            initialLabel.FontAttributes = FontAttributes.Bold;
            initialLabel.SetValue(Label.TextColorProperty, FindTemplateResource("PrimaryDark"));
            initialLabel.HorizontalOptions = LayoutOptions.Center;
            initialLabel.VerticalOptions = LayoutOptions.Center;
            initialFrame.Content = initialLabel;
            grid.Children.Add(initialFrame);

            var detailsStack = new VerticalStackLayout();
            Grid.SetColumn(detailsStack, 1);
            detailsStack.Spacing = 2d;

            var subjectLabel = new Label();
            subjectLabel.SetBinding(Label.TextProperty, nameof(HomeworkModel.Subject));
            subjectLabel.FontAttributes = FontAttributes.Bold;
            subjectLabel.SetValue(Label.TextColorProperty, FindTemplateResource("TextPrimary"));
            detailsStack.Children.Add(subjectLabel);

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, nameof(HomeworkModel.Description));
            descriptionLabel.SetValue(VisualElement.StyleProperty, FindTemplateResource("MutedLabel"));
            // Long descriptions are cut to a single line that ends in an ellipsis.
            descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
            descriptionLabel.MaxLines = 1;
            detailsStack.Children.Add(descriptionLabel);

            var dueDateLabel = new Label();
            dueDateLabel.SetBinding(Label.TextProperty, nameof(HomeworkModel.DueDateText));
            dueDateLabel.FontSize = 12d;
            // The colour is bound per item rather than taken from a resource, so each due date can
            // show its own colour.
            dueDateLabel.SetBinding(Label.TextColorProperty, nameof(HomeworkModel.DueDateColor));
            detailsStack.Children.Add(dueDateLabel);

            grid.Children.Add(detailsStack);
            cardFrame.Content = grid;
            return cardFrame;
        }

        object FindTemplateResource(string key)
        {
            // When both dictionaries define a key, the page's own entry wins over the
            // application's.
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key throws while the card is being built, rather than leaving the property
            // unset.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
