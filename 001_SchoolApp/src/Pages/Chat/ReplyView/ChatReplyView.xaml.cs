/*
 * Shows a chat reply and, when tapped, passes the reply's id to a bound command. Reply and Command
 * are bindable properties, and the tap handler reads both at tap time, so later binding changes
 * take effect without rewiring.
 */
using System.Windows.Input;

namespace SchoolApp.Pages.Chat.ReplyView;

public partial class ChatReplyView : Microsoft.Maui.Controls.ContentView
{
    public ChatReplyView()
    {
        InitializeComponent();
        GestureRecognizerSetup();
    }


    public static readonly BindableProperty ReplyProperty =
        BindableProperty.Create(nameof(Reply), typeof(SchoolApp.Models.ChatReply), typeof(ChatReplyView), default(SchoolApp.Models.ChatReply), BindingMode.OneWay);

    public SchoolApp.Models.ChatReply Reply
    {
        get => (SchoolApp.Models.ChatReply)GetValue(ReplyProperty);
        set => SetValue(ReplyProperty, value);
    }

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ChatReplyView), default(ICommand), BindingMode.OneWay);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    private void GestureRecognizerSetup()
    {
        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += (s, e) =>
        {
            // When no Reply is bound, id is null and the command still receives null.
            int? id = Reply?.Id;
            // Comparing with true makes a missing command count as not executable, so the tap does
            // nothing.
            if (Command?.CanExecute(id) == true)
            {
                Command.Execute(id);
            }
        };
        GestureRecognizers.Add(tapGesture);
    }
}
