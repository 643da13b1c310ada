/*
 * Builds a page whose code creates the row template for a list of pupil presence entries. Each row
 * binds to an item's Avatar, IsPresent, AbsenceType, PupilId and Comment. Editability, the list of
 * absence types and the comment command come from the page's own BindingContext through bindings
 * with source: this. Colours and converters are resolved by GetStaticResource, which looks in the
 * page resources first and then the application resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Inputs;
using SchoolApp.Base.Page;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Controls.PersonView;
namespace SchoolApp.Pages.PupilPresence;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PupilPresenceEditPage : BasePage
{
    public PupilPresenceEditPage()
    {
        // Loads the page's XAML markup, which fills the Resources dictionary with whatever the
        // markup declares.
        InitializeComponent();
    }

    /// <summary>
    /// The factory lambda runs for each row the list creates, so every row gets its own controls.
    /// With a 500 px row and a 34 px auto column, the remaining 466 px is split 3:2 into about
    /// 279.6 px and 186.4 px.
    /// </summary>
    private DataTemplate CreatePupilPresenceTemplate()
    {
        return new DataTemplate(() =>
        {
            // Row 0 holds the person, the absence combo and the comment button. Row 1 holds the
            // comment text across all three columns.
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var personView = new CheckboxPersonView();
            Grid.SetRow(personView, 0);
            Grid.SetColumn(personView, 0);
            personView.SetBinding(CheckboxPersonView.AvatarProperty, new Binding("Avatar"));
            // TwoWay, so ticking the checkbox writes IsPresent back to the row item.
            personView.SetBinding(CheckboxPersonView.IsSelectedProperty, new Binding("IsPresent", BindingMode.TwoWay));
            // Reads IsEditable from the page's view model, not from the row item, and BoolInverse
            // flips it so the checkbox is read-only whenever editing is off.
            personView.SetBinding(CheckboxPersonView.IsReadonlyProperty,
                new Binding("BindingContext.IsEditable", converter: (IValueConverter)GetStaticResource("BoolInverse"), source: this));
            personView.SetValue(CheckboxPersonView.FontSizeProperty, 12);
            grid.Children.Add(personView);

            var absenceTypeComboBox = new SfComboBox();
            Grid.SetRow(absenceTypeComboBox, 0);
            Grid.SetColumn(absenceTypeComboBox, 1);
            // Uses the same page-level source, so the combo is disabled when the page is not
            // editable.
            absenceTypeComboBox.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsEditable", source: this));
            absenceTypeComboBox.MaxDropDownHeight = 200;
            absenceTypeComboBox.SetBinding(SfComboBox.ItemsSourceProperty, new Binding("BindingContext.AbsenceTypes", source: this));
            absenceTypeComboBox.DisplayMemberPath = "Name";
            // Each entry shows the Name of an absence type, and the chosen entry is bound to the
            // item's AbsenceType.
            absenceTypeComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("AbsenceType"));
            absenceTypeComboBox.IsClearButtonVisible = false;
            absenceTypeComboBox.FontFamily = "MediumFontFamily";
            absenceTypeComboBox.DropDownItemFontFamily = "MediumFontFamily";
            absenceTypeComboBox.SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PageBackgroundColor"));
            absenceTypeComboBox.DropDownBackground = Brush.White;
            // Rows whose PupilId matches "-1" get no absence selector.
            absenceTypeComboBox.Triggers.Add(new DataTrigger(typeof(SfComboBox))
            {
                Binding = new Binding("PupilId"),
                Value = "-1",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });
            grid.Children.Add(absenceTypeComboBox);

            var commentButtonGrid = new Grid();
            Grid.SetRow(commentButtonGrid, 0);
            Grid.SetColumn(commentButtonGrid, 2);
            // The comment button shows only while the page is editable, and the trigger below also
            // hides it for PupilId "-1" rows.
            commentButtonGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsEditable", source: this));
            commentButtonGrid.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("PupilId"),
                Value = "-1",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });

            var commentGestures = new ViewGestures
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(8, 0, 8, 0)
            };
            // Turns the ViewGestures Tap event into a call to the page's EditCommentCommand. The
            // "." binding passes the row item itself as the parameter.
            var tapBehavior = new VGEventToCommandBehavior();
            tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Tap");
            tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.EditCommentCommand", source: this));
            tapBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
            commentGestures.Behaviors.Add(tapBehavior);

            // Draws a glyph from the FASolidFontFamily icon font as the tap target.
            var commentIcon = new Label
            {
                Text = "\uF303",
                FontFamily = "FASolidFontFamily",
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            commentIcon.SetValue(Label.TextColorProperty, GetStaticResource("Neutral900Color"));
            commentGestures.Content = commentIcon;
            commentButtonGrid.Children.Add(commentGestures);
            grid.Children.Add(commentButtonGrid);

            var commentLayout = new StackLayout();
            Grid.SetRow(commentLayout, 1);
            Grid.SetColumn(commentLayout, 0);
            Grid.SetColumnSpan(commentLayout, 3);
            // The comment line appears only when AvailabilityToBool returns true for the item's
            // Comment. The left margin of 16 indents it under the person view.
            commentLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Comment", converter: (IValueConverter)GetStaticResource("AvailabilityToBool")));
            commentLayout.Margin = new Thickness(16, 0, 0, 0);

            var commentLabel = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                FontSize = 10
            };
            commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
            commentLabel.SetValue(Label.TextColorProperty, GetStaticResource("Neutral900Color"));
            commentLayout.Children.Add(commentLabel);
            grid.Children.Add(commentLayout);

            return grid;
        });
    }

    /// <summary>
    /// Returns the value for the key from the page resources, or else from the application
    /// resources, or null when neither has it.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // If Application.Current is null, the expression gives a null bool, which does not equal
        // true, so the method returns null instead of throwing.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
