/*
 * Builds a presence row as a two-row grid. A CheckboxPersonView, an SfComboBox and a tappable icon
 * share the first row in 3:2:auto columns, and a comment label spans the row below. Per-pupil
 * values come from the row's own binding context. Editability, the absence type list and the
 * comment command come from the enclosing Page's BindingContext through a FindAncestor relative
 * source. The comment command reaches the tap behaviour indirectly: a private bindable property on
 * this view receives it, and its change callback copies it into the behaviour.
 */
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Converters;
using Syncfusion.Maui.Inputs;

namespace SchoolApp.Base.Controls.PersonView;

/// <summary>
/// One row of the presence list (its binding context is a PupilPresenceEdit): the pupil with the
/// presence check box, the absence type picker and the comment button on the first line, the
/// comment below. IsEditable, AbsenceTypes and EditCommentCommand are read from the page's
/// binding context. The whole-class row (PupilId -1) shows no picker and no comment button.
/// </summary>
public class PupilPresencePersonView : ContentView
{
    // The page's EditCommentCommand, read here and handed to the comment button's behaviour,
    // because a behaviour takes no relative binding.
    private static readonly BindableProperty EditCommentCommandProperty =
        BindableProperty.Create("EditCommentCommand", typeof(System.Windows.Input.ICommand), typeof(PupilPresencePersonView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((PupilPresencePersonView)bindable).tapBehavior.Command = (System.Windows.Input.ICommand)newValue);

    /// <summary>
    /// Kept as a field because the EditCommentCommandProperty change callback writes Command into
    /// it. It is assigned before the command binding is set, so the callback finds it in place.
    /// </summary>
    private readonly VGEventToCommandBehavior tapBehavior;

    public PupilPresencePersonView()
    {
        // The ancestor Page is found in the view tree, so every binding using this source reads
        // the page's BindingContext rather than the row item.
        var page = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Microsoft.Maui.Controls.Page));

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

        // FontSize 12 is set directly and passes on to the inner PersonView through its own
        // FontSize binding.
        var personView = new CheckboxPersonView { FontSize = 12 };
        personView.SetBinding(CheckboxPersonView.AvatarProperty, new Binding("Avatar"));
        // Two-way, so ticking the box writes IsPresent on the row item.
        personView.SetBinding(CheckboxPersonView.IsSelectedProperty, new Binding("IsPresent", BindingMode.TwoWay));
        // The inverse of the page's IsEditable, so the check box is locked whenever the page is
        // not editable.
        personView.SetBinding(CheckboxPersonView.IsReadonlyProperty, new Binding("BindingContext.IsEditable", converter: new BoolInverseValueConverter(), source: page));
        grid.Add(personView, 0, 0);

        var absenceTypeComboBox = new SfComboBox
        {
            DisplayMemberPath = "Name",
            IsClearButtonVisible = false,
            MaxDropDownHeight = 200
        };
        absenceTypeComboBox.SetBinding(IsEnabledProperty, new Binding("BindingContext.IsEditable", source: page));
        // The items come from the page and are shown by their Name, while the selection binds to
        // the row's own AbsenceType.
        absenceTypeComboBox.SetBinding(SfComboBox.ItemsSourceProperty, new Binding("BindingContext.AbsenceTypes", source: page));
        absenceTypeComboBox.SetBinding(SfComboBox.SelectedItemProperty, new Binding("AbsenceType"));
        absenceTypeComboBox.Triggers.Add(HideForWholeClassRow(typeof(SfComboBox)));
        grid.Add(absenceTypeComboBox, 1, 0);

        var commentButton = new ViewGestures
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(8, 0, 8, 0),
            Content = new Label
            {
                Text = "\uF303",
                FontFamily = "FASolidFontFamily",
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }
        };
        commentButton.Content.SetDynamicResource(Label.TextColorProperty, "Neutral900Color");
        tapBehavior = new VGEventToCommandBehavior { EventName = "Tap" };
        SetBinding(EditCommentCommandProperty, new Binding("BindingContext.EditCommentCommand", source: page));
        tapBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("."));
        commentButton.Behaviors.Add(tapBehavior);
        // Visibility follows the page's IsEditable, and the whole-class trigger added next also
        // sets IsVisible on the same button.
        commentButton.SetBinding(IsVisibleProperty, new Binding("BindingContext.IsEditable", source: page));
        commentButton.Triggers.Add(HideForWholeClassRow(typeof(ViewGestures)));
        grid.Add(commentButton, 2, 0);

        var commentLabel = new Label
        {
            VerticalOptions = LayoutOptions.Start,
            FontSize = 10,
            Margin = new Thickness(16, 0, 0, 0)
        };
        commentLabel.SetBinding(Label.TextProperty, new Binding("Comment"));
        // Visibility comes from Comment through AvailabilityToBoolValueConverter, so when the
        // label is hidden the Auto-height second row can collapse.
        commentLabel.SetBinding(IsVisibleProperty, new Binding("Comment", converter: new AvailabilityToBoolValueConverter()));
        commentLabel.SetDynamicResource(Label.TextColorProperty, "Neutral900Color");
        grid.Add(commentLabel, 0, 1);
        // Spans all three columns, so the comment uses the full width under the check box, picker
        // and button.
        Grid.SetColumnSpan(commentLabel, 3);

        Content = grid;
    }

    /// <summary>
    /// Creates a new trigger on each call, typed to the control it is added to. While the row's
    /// PupilId equals -1 it sets IsVisible false, and it reverts when PupilId changes.
    /// </summary>
    private static DataTrigger HideForWholeClassRow(Type targetType)
    {
        return new DataTrigger(targetType)
        {
            Binding = new Binding("PupilId"),
            Value = -1,
            Setters = { new Setter { Property = IsVisibleProperty, Value = false } }
        };
    }
}
