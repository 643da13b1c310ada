/*
 * Shows a message reply and turns a tap anywhere on the view into a call of the bound Command,
 * passing the reply's Id. Both values are read when the tap happens, so bindings set later still
 * apply.
 */
using SchoolApp.Models;
using System.Windows.Input;

namespace SchoolApp.Pages.Messages.ReplyView;

public partial class MessageReplyView : ContentView
{
    public static readonly BindableProperty ReplyProperty = BindableProperty.Create(nameof(Reply), typeof(MessageReply), typeof(MessageReplyView), null, BindingMode.TwoWay);
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MessageReplyView), null, BindingMode.TwoWay);

    public MessageReplyView()
	{
		InitializeComponent();
        GestureRecognizerSetup();
	}

    public MessageReply Reply
    {
        get => (MessageReply)GetValue(ReplyProperty);
        set => SetValue(ReplyProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    void GestureRecognizerSetup()
    {
        var gestureRecognizer = new TapGestureRecognizer();
        gestureRecognizer.Tapped += (s, e) =>
        {
            // If Reply is unset, the id is null, and null is what CanExecute and Execute receive.
            int? id = Reply?.Id;
            // A missing Command counts as not executable, so the tap does nothing.
            if (Command?.CanExecute(id) ?? false)
            {
                Command.Execute(id);
            }

        };
        GestureRecognizers.Add(gestureRecognizer);
    }
}
