/*
 * Builds the pupil menu edit page's list visuals in code: a group header band and a card for each
 * menu item. Every view binds by property name ("Key", "IsSelected", "PhotoUrl" and so on), so its
 * values come from whatever binding context the list gives it. CreateMenuItemView stacks a header
 * row (checkbox, menu text, amount picker) above a details row (info, ingredients, price, photo).
 * It passes most of these elements through AddStateTriggers so they dim when their item is locked
 * or deselected. Colors and converters come from LookupResource, which checks the page's resources
 * before the application's.
 */
using System;
namespace SchoolApp.Pages.Meals;

using Base.Page;
using CommunityToolkit.Maui.Core.Extensions;
using FFImageLoading.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using SchoolApp.ViewModels.Meals;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MenuPupilEditPage : BasePage
{
    /// <summary>
    /// Group header of the day list: the group key on a light band.
    /// </summary>
    private View LoadGroupHeaderTemplate()
    {
        // The grid and the label use the same background, so the label's 8/12 padding blends into
        // the band instead of showing a second color.
        var grid = new Grid { BackgroundColor = (Color)LookupResource("Neutral25Color") };
        var label = new Label
        {
            TextColor = (Color)LookupResource("Primary400Color"),
            FontSize = 16,
            Padding = new Thickness(8, 12),
            BackgroundColor = (Color)LookupResource("Neutral25Color")
        };
        // Binds to the group object's Key, so the header text is whatever key the grouped source
        // exposes.
        label.SetBinding(Label.TextProperty, "Key");
        grid.Children.Add(label);
        return grid;
    }

    private View CreateMenuItemView()
    {
        var root = new StackLayout { BackgroundColor = Colors.White };
        // Binding the root's IsEnabled to the item's IsEditable lets one flag lock the card as a
        // whole.
        root.SetBinding(VisualElement.IsEnabledProperty, "IsEditable");

        var content = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 0
        };

        // Three columns: the checkbox and the picker size to their content, and the menu text
        // takes the remaining width in the middle.
        var headerGrid = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 0,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };

        var checkBox = new SfCheckBox();
        checkBox.SetValue(Grid.ColumnProperty, 0);
        checkBox.SetBinding(SfCheckBox.IsCheckedProperty, "IsSelected");
        checkBox.SetValue(SfCheckBox.UncheckedColorProperty, LookupResource("Neutral500Color"));
        checkBox.SetValue(SfCheckBox.CheckedColorProperty, LookupResource("Primary400Color"));
        checkBox.SetValue(SfCheckBox.FontFamilyProperty, "RegularFontFamily");
        headerGrid.Children.Add(checkBox);

        var menuLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Fill,
            Opacity = 1,
            FontSize = 16,
            FontFamily = "RegularFontFamily",
            VerticalOptions = LayoutOptions.Center
        };
        menuLabel.SetValue(Grid.ColumnProperty, 1);
        menuLabel.SetBinding(Label.TextProperty, "MenuTextString");
        menuLabel.SetValue(Label.TextColorProperty, LookupResource("Neutral700Color"));
        var menuTap = new TapGestureRecognizer();
        // The tap command is bound from the item, so each row runs its own MenuTextTapCommand.
        menuTap.SetBinding(TapGestureRecognizer.CommandProperty, "MenuTextTapCommand");
        menuLabel.GestureRecognizers.Add(menuTap);
        // Passing Label.TextColorProperty lets the deselected state grey out this label's text.
        AddStateTriggers(menuLabel, Label.TextColorProperty);
        headerGrid.Children.Add(menuLabel);

        var duplicateComboBox = new SfComboBox
        {
            Margin = new Thickness(4, 4, 4, 4),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.End
        };
        duplicateComboBox.SetValue(Grid.ColumnProperty, 2);
        duplicateComboBox.SetBinding(SfComboBox.ItemsSourceProperty, "DuplicateList");
        // The picker's options come from DuplicateList, and the chosen entry is bound to Amount.
        duplicateComboBox.SetBinding(SfComboBox.SelectedItemProperty, "Amount");
        duplicateComboBox.SetBinding(VisualElement.IsVisibleProperty, "ShowDuplicate");
        duplicateComboBox.SetValue(SfComboBox.FontSizeProperty, 12d);
        duplicateComboBox.SetBinding(VisualElement.WidthRequestProperty, "DuplicateListWidthRequest");
        duplicateComboBox.SetValue(SfComboBox.IsEditableProperty, false);
        duplicateComboBox.SetValue(SfComboBox.IsClearButtonVisibleProperty, false);
        // BoolInverse makes the picker enabled only while IsCancellableNotEditable is false, on
        // top of the root's IsEditable binding.
        duplicateComboBox.SetBinding(VisualElement.IsEnabledProperty,
            new Binding("IsCancellableNotEditable", converter: (IValueConverter)LookupResource("BoolInverse")));
        // SfComboBox has its own text color property, so that property is the one the deselected
        // trigger overrides.
        AddStateTriggers(duplicateComboBox, SfComboBox.TextColorProperty);
        headerGrid.Children.Add(duplicateComboBox);

        content.Children.Add(headerGrid);

        // Uses the same three-column layout as the header row, so the details line up under the
        // checkbox and text columns.
        var detailsGrid = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 0,
            Margin = new Thickness(0),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };

        var detailsStack = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            Spacing = 4,
            Margin = new Thickness(16, 0, 0, 0)
        };
        detailsStack.SetValue(Grid.ColumnProperty, 0);
        // Spanning columns 0 and 1 gives the text the full width and leaves column 2 to the photo.
        detailsStack.SetValue(Grid.ColumnSpanProperty, 2);

        var infoLabel = new Label
        {
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            Opacity = 1,
            FontFamily = "BoldFontFamily"
        };
        infoLabel.SetBinding(Label.TextProperty, "InfoTextString");
        infoLabel.SetValue(Label.TextColorProperty, LookupResource("Neutral700Color"));
        // The AvailabilityToBool converter decides visibility from the info text itself, so the
        // label's visibility follows the same value it shows.
        infoLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("InfoTextString", converter: (IValueConverter)LookupResource("AvailabilityToBool")));
        AddStateTriggers(infoLabel, Label.TextColorProperty);
        detailsStack.Children.Add(infoLabel);

        var ingredientsLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            Opacity = 1
        };
        ingredientsLabel.SetValue(Label.TextColorProperty, LookupResource("Neutral700Color"));
        ingredientsLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("Ingredients", converter: (IValueConverter)LookupResource("AvailabilityToBool")));
        // Ingredients feeds FormattedText instead of Text, so the bound value's spans carry their
        // own formatting.
        ingredientsLabel.SetBinding(Label.FormattedTextProperty, "Ingredients");
        AddStateTriggers(ingredientsLabel, Label.TextColorProperty);
        detailsStack.Children.Add(ingredientsLabel);

        var priceLabel = new Label
        {
            FontSize = 12,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 0, 4),
            Opacity = 1,
            FontFamily = "RegularFontFamily"
        };
        priceLabel.SetBinding(Label.TextProperty, "Price");
        priceLabel.SetValue(Label.TextColorProperty, LookupResource("Neutral700Color"));
        priceLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("Price", converter: (IValueConverter)LookupResource("AvailabilityToBool")));
        AddStateTriggers(priceLabel, Label.TextColorProperty);
        detailsStack.Children.Add(priceLabel);

        detailsGrid.Children.Add(detailsStack);

        // A zero stroke with a 4-unit rounded shape gives the photo rounded corners without a
        // visible outline.
        var photoBorder = new Border
        {
            StrokeThickness = 0,
            Padding = new Thickness(0),
            Margin = new Thickness(4, 4, 8, 4),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4) }
        };
        photoBorder.SetValue(Grid.ColumnProperty, 2);
        photoBorder.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("PhotoUrl", converter: (IValueConverter)LookupResource("AvailabilityToBool")));

        // DownsampleToViewSize decodes the image at its displayed size, and cached files are kept
        // for 30 days.
        var photo = new CachedImage
        {
            Aspect = Aspect.AspectFill,
            CacheDuration = TimeSpan.FromDays(30),
            DownsampleToViewSize = true
        };
        // The photo's height and width come from the item, so each card can size its image
        // differently.
        photo.SetBinding(VisualElement.HeightRequestProperty, "PhotoHeightRequest");
        photo.SetBinding(VisualElement.WidthRequestProperty, "PhotoWidthRequest");
        photo.SetBinding(CachedImage.SourceProperty, "PhotoUrl");
        photoBorder.Content = photo;

        detailsGrid.Children.Add(photoBorder);
        content.Children.Add(detailsGrid);
        root.Children.Add(content);
        return root;
    }

    /// <summary>
    /// Adds two data triggers that can act together: a locked item drops to 0.6 opacity, and a
    /// deselected item gets Neutral400 text. Both setters are undone once the bound flag stops
    /// matching.
    /// </summary>
    private void AddStateTriggers(VisualElement element, BindableProperty textColorProperty)
    {
        // Using the element's own runtime type as the trigger's target type lets one helper serve
        // labels and the combo box alike.
        var notEditableTrigger = new DataTrigger(element.GetType())
        {
            Binding = new Binding("IsEditable"),
            Value = "False"
        };
        notEditableTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.6 });
        element.Triggers.Add(notEditableTrigger);

        var notSelectedTrigger = new DataTrigger(element.GetType())
        {
            Binding = new Binding("IsSelected"),
            Value = "False"
        };
        // The caller chooses which property receives the grey, because labels and combo boxes use
        // different text color properties.
        notSelectedTrigger.Setters.Add(new Setter { Property = textColorProperty, Value = LookupResource("Neutral400Color") });
        element.Triggers.Add(notSelectedTrigger);
    }

    /// <summary>
    /// Looks a key up in the page's resources first and then in the application's. For example, a
    /// key defined only at app level misses the first lookup and is found by the second.
    /// </summary>
    private object LookupResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        // Returns null when no application is current or when neither dictionary has the key.
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
    }
}
