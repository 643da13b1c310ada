/*
 * Holds a caption and the command it triggers; both properties stay settable after construction.
 */
#nullable enable
using System.Windows.Input;

namespace SchoolApp.Base.Page;

public class TopMenuCommand
{
    public TopMenuCommand(string text, ICommand command)
    {
        Text = text;
        Command = command;
    }

    public string Text { get; set; }
    public ICommand Command { get; set; }
}
