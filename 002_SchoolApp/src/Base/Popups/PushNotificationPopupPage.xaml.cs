/*
 * Shows a popup whose action buttons come from an "ActionButtons" collection of UICommand on the
 * page's binding context. Whenever that value changes, the commands are laid out two per row in
 * the ActionButtonsContainer grid. Each button runs its command with the page's binding context as
 * the parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Base.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushNotificationPopupPage : PopupPage
    {
        private static readonly BindableProperty ActionButtonsProperty = BindableProperty.Create(nameof(ActionButtons),
            typeof(IEnumerable<UICommand>), typeof(PushNotificationPopupPage), default(IEnumerable<UICommand>),
            propertyChanged: OnActionButtonsChanged);

        public PushNotificationPopupPage()
        {
            InitializeComponent();

            // The path is resolved against the page's own BindingContext, so setting a context
            // that exposes ActionButtons triggers OnActionButtonsChanged.
            this.SetBinding(ActionButtonsProperty, "ActionButtons");
        }

        private IEnumerable<UICommand> ActionButtons
        {
            get => (IEnumerable<UICommand>)GetValue(ActionButtonsProperty);
            set => SetValue(ActionButtonsProperty, value);
        }

        private static void OnActionButtonsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((PushNotificationPopupPage)bindable).OnActionButtonsChanged(newvalue as IEnumerable<UICommand>);
        }

        private void OnActionButtonsChanged(IEnumerable<UICommand> uiCommands)
        {
            var commandsArray = uiCommands.ToArray();
            var buttonsCount = commandsArray.Length;

            ActionButtonsContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ActionButtonsContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Rounds count/2 up, so 5 buttons need 2 + 1 = 3 rows.
            var numberOfRows = (buttonsCount / 2) + (buttonsCount % 2 > 0 ? 1 : 0);
            for (int i = 0; i < numberOfRows; i++)
            {
                ActionButtonsContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            }

            // Places all complete pairs: index i goes to row i/2, column i%2.
            for (int i = 0; i < buttonsCount - (buttonsCount % 2); i++)
            {
                AddActionButton(commandsArray[i], i / 2, i % 2);
            }

            if (buttonsCount % 2 == 1)
            {
                // With an odd count, the leftover command sits in the right column of the last
                // row; for 3 buttons, that is row 1, column 1.
                AddActionButton(commandsArray[buttonsCount - 1], buttonsCount / 2, 1);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }

        private void AddActionButton(UICommand command, int row, int column)
        {
            // CommandParameter takes the BindingContext at creation time, and a missing Title
            // falls back to the literal text "ActionButton".
            var button = new Button
            {
                Style = Resources["ActionButton"] as Style,
                Text = command.Title ?? "ActionButton",
                Command = command,
                CommandParameter = BindingContext
            };

            Grid.SetColumn(button, column);
            Grid.SetRow(button, row);

            ActionButtonsContainer.Children.Add(button);
        }
    }
}
