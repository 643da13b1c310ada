namespace SchoolApp.Base.Controls.Input;

/// <summary>
/// Titled text entry: the Title caption above an Entry whose text is bound two-way to Text.
/// </summary>
public class EntryView : ContentView
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(EntryView), default(string));

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(EntryView), string.Empty, BindingMode.TwoWay);

    public static readonly BindableProperty KeyboardProperty =
        BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(EntryView), Keyboard.Default);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Keyboard Keyboard
    {
        get => (Keyboard)GetValue(KeyboardProperty);
        set => SetValue(KeyboardProperty, value);
    }

    public EntryView()
    {
        var entry = new Entry { FontSize = 14 };
        entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay));
        entry.SetBinding(InputView.KeyboardProperty, nameof(Keyboard));
        entry.SetBinding(IsEnabledProperty, nameof(IsEnabled));
        Content = InputViewLayout.Create(this, entry);
    }
}

/// <summary>
/// Entry for a password: the text is masked.
/// </summary>
public class PasswordEntryView : EntryView
{
    public PasswordEntryView()
    {
        if (InputViewLayout.FindInput(Content) is Entry entry)
        {
            entry.IsPassword = true;
        }
    }
}

/// <summary>
/// Titled multi-line text input: the Title caption above an Editor whose text is bound two-way
/// to Text.
/// </summary>
public class EditorView : ContentView
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(EditorView), default(string));

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(EditorView), string.Empty, BindingMode.TwoWay);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public EditorView()
    {
        var editor = new Editor { FontSize = 14, AutoSize = EditorAutoSizeOption.TextChanges };
        editor.SetBinding(Editor.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay));
        editor.SetBinding(IsEnabledProperty, nameof(IsEnabled));
        Content = InputViewLayout.Create(this, editor);
    }
}

/// <summary>
/// Layout shared by the titled inputs. The layout binds to the control itself, so the control's
/// own BindingContext stays inherited from the page and Title/Text can be bound from it.
/// </summary>
internal static class InputViewLayout
{
    internal static View Create(View owner, View input)
    {
        var layout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, BindingContext = owner };

        var titleLabel = new Label { FontFamily = "MediumFontFamily", FontSize = 14 };
        titleLabel.SetBinding(Label.TextProperty, "Title");
        titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Title", converter: new Converters.AvailabilityToBoolValueConverter()));
        layout.Children.Add(titleLabel);
        layout.Children.Add(input);
        return layout;
    }

    internal static View FindInput(View content)
    {
        return content is StackLayout layout && layout.Children.Count > 1 ? layout.Children[1] as View : null;
    }
}
