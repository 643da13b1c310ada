using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Base.Popups;

/// <summary>
/// Represents a popup page for displaying push notifications.
/// </summary>
public partial class PushNotificationPopupPage : BasePopupPage
{
    /// <summary>
    /// Bound to the view model's ActionButtons in the constructor; the button grid is built only
    /// from its change callback.
    /// </summary>
    private static readonly BindableProperty ActionButtonsProperty
        = BindableProperty.Create(
            nameof(ActionButtons),
            typeof(IEnumerable<UICommand>),
            typeof(PushNotificationPopupPage),
            propertyChanged: OnActionButtonsChanged);

    /// <summary>
    /// Initializes a new instance of the <see cref="PushNotificationPopupPage"/> class.
    /// </summary>
    public PushNotificationPopupPage()
    {
        InitializeComponent();

        this.SetBinding(ActionButtonsProperty, nameof(PushNotificationPopupViewModel.ActionButtons));
    }

    /// <summary>
    /// Gets or sets the collection of action buttons available for the push notification popup.
    /// </summary>
    IEnumerable<UICommand> ActionButtons
    {
        get => (IEnumerable<UICommand>)GetValue(ActionButtonsProperty);
        set => SetValue(ActionButtonsProperty, value);
    }

    /// <summary>
    /// Handles changes to the action buttons collection.
    /// </summary>
    /// <param name="bindable">The bindable object triggering the change.</param>
    /// <param name="oldvalue">The previous collection of action buttons.</param>
    /// <param name="newvalue">The new collection of action buttons.</param>
    private static void OnActionButtonsChanged(BindableObject bindable, object oldvalue, object newvalue)
        => ((PushNotificationPopupPage)bindable).OnActionButtonsChanged(newvalue as IEnumerable<UICommand>);

    /// <summary>
    /// Processes changes to the action buttons collection and updates the UI accordingly.
    /// </summary>
    /// <param name="uiCommands">The new collection of action buttons.</param>
    void OnActionButtonsChanged(IEnumerable<UICommand> uiCommands)
    {
        var uiC = uiCommands.ToArray();
        var aCount = uiC.Length;

        ActionButtonsContainer.Children.Clear();
        ActionButtonsContainer.ColumnDefinitions.Clear();
        ActionButtonsContainer.RowDefinitions.Clear();

        ActionButtonsContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        ActionButtonsContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        // Rows round up: 5 buttons give 5 / 2 + 1 = 3 rows of 36 units each.
        int rowsCount = aCount / 2 + (aCount % 2 > 0 ? 1 : 0);

        for (int rowIndex = 0; rowIndex < rowsCount; rowIndex++)
            ActionButtonsContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });

        // Pairs fill row by row: index i goes to row i / 2, column i % 2, so 5 buttons place
        // indices 0 to 3 in rows 0 and 1.
        for (int i = 0; i < aCount - aCount % 2; i++)
        {
            AddActionButton(uiC[i], i / 2, i % 2);
        }

        // An odd last button sits alone in the right column of the last row; for 5 buttons, index
        // 4 lands at row 2, column 1.
        if (aCount % 2 == 1)
        {
            AddActionButton(uiC[aCount - 1], aCount / 2, 1);
        }
    }

    /// <summary>
    /// Handles the click event on the background of the popup.
    /// </summary>
    /// <returns>True if the base method handles the click event; otherwise, false.</returns>
    protected override bool OnBackgroundClicked() => base.OnBackgroundClicked();

    /// <summary>
    /// Adds an action button to the UI.
    /// </summary>
    /// <param name="command">The UI command associated with the action button.</param>
    /// <param name="row">The row position of the action button.</param>
    /// <param name="column">The column position of the action button.</param>
    private void AddActionButton(UICommand command, int row, int column)
    {
        // The button gets the page's BindingContext as its parameter, fixed at creation, and
        // copies Title once; a null Title shows "ActionButton".
        var actionButton = new Button
        {
            Style = Resources["ActionButton"] as Style,
            Text = command.Title ?? "ActionButton",
            Command = command,
            CommandParameter = BindingContext,
        };

        Grid.SetColumn(actionButton, column);
        Grid.SetRow(actionButton, row);

        ActionButtonsContainer.Children.Add(actionButton);
    }
}
