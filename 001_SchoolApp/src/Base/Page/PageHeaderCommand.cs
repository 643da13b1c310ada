/*
 * Holds an image source, a label and an action for a command in a page header, all given to the
 * constructor and changeable afterwards.
 */
using System;

namespace SchoolApp.Base.Page
{
    public class PageHeaderCommand
    {
        public PageHeaderCommand(string imageSource, string commandLabel, Action commandAction)
        {
            ImageSource = imageSource;
            CommandLabel = commandLabel;
            CommandAction = commandAction;
        }

        public string ImageSource { get; set; }
        public Action CommandAction { get; set; }
        public string CommandLabel { get; set; }
    }
}
