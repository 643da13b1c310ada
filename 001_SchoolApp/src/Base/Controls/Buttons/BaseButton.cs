/*
 * A tappable ContentView whose visible content is built from the ButtonContent template.
 * Subclasses set that template in their constructors, and its views bind to the button's own
 * properties. The constructor adds one tap recognizer; on each tap, if the button is enabled,
 * ButtonClicked runs first and then Command. Setting ButtonContent rebuilds Content straight away
 * through its property-changed callback.
 */
using System.Windows.Input;

namespace SchoolApp.Base.Controls.Buttons
{
    /// <summary>
    /// Base of the app's buttons: a view that shows ButtonContent (built with the button itself as
    /// binding context, so the template binds to Text, TextColor, FontSize...) and runs
    /// ButtonClicked and Command when tapped.
    /// </summary>
    public class BaseButton : ContentView
    {
        /// <summary>
        /// Text and the other text properties are shown only when the template binds to them;
        /// BaseButton draws nothing itself.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(BaseButton), default(string));

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BaseButton), null);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(BaseButton), 14d);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(BaseButton), default(string));

        public static readonly BindableProperty TextTransformProperty =
            BindableProperty.Create(nameof(TextTransform), typeof(TextTransform), typeof(BaseButton), TextTransform.Default);

        /// <summary>
        /// CornerRadius and BorderWidth are values for a template or style to bind; BaseButton
        /// draws no border of its own.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(BaseButton), 0d);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(BaseButton), 0d);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BaseButton), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(BaseButton), null);

        /// <summary>
        /// The callback runs only when the value changes, so assigning the same template again does
        /// not rebuild Content.
        /// </summary>
        public static readonly BindableProperty ButtonContentProperty =
            BindableProperty.Create(nameof(ButtonContent), typeof(DataTemplate), typeof(BaseButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((BaseButton)bindable).LoadButtonContent());

        public BaseButton()
        {
            // The recognizer sits on the button itself, so a tap anywhere on its content counts.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) => OnButtonTapped();
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public TextTransform TextTransform
        {
            get => (TextTransform)GetValue(TextTransformProperty);
            set => SetValue(TextTransformProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Template of what the button shows; its binding context is the button.
        /// </summary>
        public DataTemplate ButtonContent
        {
            get => (DataTemplate)GetValue(ButtonContentProperty);
            set => SetValue(ButtonContentProperty, value);
        }

        /// <summary>
        /// Runs on every tap, before Command.
        /// </summary>
        public Action ButtonClicked { get; set; }

        private void LoadButtonContent()
        {
            // CreateContent makes fresh views on each call. If the template is null or its root is
            // not a View, Content is cleared.
            if (ButtonContent?.CreateContent() is View view)
            {
                // Template bindings resolve against the button, not the page. A page's view model
                // reaches the template only through properties bound on the button, such as Text
                // or Command.
                view.BindingContext = this;
                Content = view;
            }
            else
            {
                Content = null;
            }
        }

        private void OnButtonTapped()
        {
            // A disabled button runs neither ButtonClicked nor Command.
            if (!IsEnabled)
                return;

            // ButtonClicked runs even when Command is null or CanExecute returns false.
            ButtonClicked?.Invoke();

            // With a null Command the expression yields false, so the tap ends here.
            if (Command?.CanExecute(CommandParameter) ?? false)
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
