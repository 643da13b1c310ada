/*
 * Renders reactions as rounded chips in a horizontal stack. The two delegates given to the
 * constructor read each reaction's text and count, so the control works for any reaction type.
 * Assigning Reactions rebuilds every chip, but changes inside the same list object do not, because
 * nothing watches the list. Each chip has its own pointer recognizer and stopwatch. These time a
 * press and release to choose between Command and LongPressCommand.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
namespace SchoolApp.Base.Controls;

/// <summary>
/// Row of the reactions given to a message or a chat message: each shows its emoji and count. A tap runs
/// Command and a long press runs LongPressCommand, both with the reaction as parameter.
/// </summary>
public class ReactionsView<TReaction> : ContentView
{
    /// <summary>
    /// A new list object must be assigned to refresh the view, because OnReactionsChanged runs only
    /// when the reference changes.
    /// </summary>
    public static readonly BindableProperty ReactionsProperty = BindableProperty.Create(nameof(Reactions), typeof(List<TReaction>), typeof(ReactionsView<TReaction>), null, propertyChanged: OnReactionsChanged);
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ReactionsView<TReaction>), null);
    public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(nameof(LongPressCommand), typeof(ICommand), typeof(ReactionsView<TReaction>), null);

    /// <summary>
    /// A release at 500 ms or later counts as a long press, and one at 499 ms counts as a tap.
    /// </summary>
    private const int LongPressMilliseconds = 500;

    private readonly HorizontalStackLayout _stack = new HorizontalStackLayout { Spacing = 4 };
    /// <summary>
    /// Both delegates are called once per reaction on every rebuild, so they must accept every item
    /// in the list.
    /// </summary>
    private readonly Func<TReaction, string> _name;
    private readonly Func<TReaction, int> _count;

    public ReactionsView(Func<TReaction, string> name, Func<TReaction, int> count)
    {
        _name = name;
        _count = count;
        Content = _stack;
    }

    public List<TReaction> Reactions
    {
        get => (List<TReaction>)GetValue(ReactionsProperty);
        set => SetValue(ReactionsProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public ICommand LongPressCommand
    {
        get => (ICommand)GetValue(LongPressCommandProperty);
        set => SetValue(LongPressCommandProperty, value);
    }

    private static void OnReactionsChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((ReactionsView<TReaction>)bindable).Build();
    }

    private void Build()
    {
        // Clearing first keeps the chips matched to the current list, and a null list leaves the
        // row empty.
        _stack.Children.Clear();
        if (Reactions == null)
            return;

        foreach (var reaction in Reactions)
        {
            var item = new Border
            {
                BackgroundColor = Color.FromArgb("#F4F4F4"),
                StrokeThickness = 0,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 10 },
                Padding = new Thickness(6, 2),
                Content = new HorizontalStackLayout
                {
                    Spacing = 2,
                    Children =
                    {
                        new Label { Text = _name(reaction), FontSize = 14, VerticalOptions = LayoutOptions.Center },
                        new Label { Text = _count(reaction).ToString(), FontSize = 12, TextColor = Colors.Gray, VerticalOptions = LayoutOptions.Center }
                    }
                }
            };

            // A press held for LongPressMilliseconds counts as a long press, a shorter one as a tap.
            var pressTime = new Stopwatch();
            var pointer = new PointerGestureRecognizer();
            // Restart zeroes and starts the timer on each press, so time from an earlier press
            // never carries over.
            pointer.PointerPressed += (s, e) => pressTime.Restart();
            pointer.PointerReleased += (s, e) =>
            {
                // A release with no press before it on this chip is ignored, as is a second
                // release after the timer was stopped.
                if (!pressTime.IsRunning)
                    return;
                pressTime.Stop();
                // For example, a press held 650 ms runs LongPressCommand and one held 120 ms runs
                // Command.
                var command = pressTime.ElapsedMilliseconds >= LongPressMilliseconds ? LongPressCommand : Command;
                // The parameter is the reaction captured by this loop pass. A null command, or
                // CanExecute returning false, skips the call.
                if (command?.CanExecute(reaction) == true)
                    command.Execute(reaction);
            };
            item.GestureRecognizers.Add(pointer);

            _stack.Children.Add(item);
        }
    }
}
