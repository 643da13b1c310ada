/*
 * UICommand pairs a Xamarin.Forms Command with a Title that raises PropertyChanged. One button can
 * then take both its text and its action from a single object. The four constructors follow the
 * Command overloads, with or without an object parameter and with or without a canExecute check.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SchoolApp.Base.Popups
{
    public class UICommand : Command, INotifyPropertyChanged
    {
        private string _Title;
        public string Title
        {
            get
            {
                return this._Title;
            }

            set
            {
                // Assigning the current value again, including null over null, raises no event.
                if (this._Title != value)
                {
                    this._Title = value;
                    this.OnPropertyChanged();
                }
            }
        }

        public UICommand(string title, Action<object> execute, Func<object, bool> canExecute) : base(execute, canExecute)
        {
            // Each constructor sets Title through the property, so OnPropertyChanged runs during
            // construction. No handler can be attached yet, so nothing is raised.
            this.Title = title;
        }

        public UICommand(string title, Action<object> execute) : base(execute)
        {
            this.Title = title;
        }


        public UICommand(string title, Action execute, Func<bool> canExecute) : base(execute, canExecute)
        {
            this.Title = title;
        }

        public UICommand(string title, Action execute) : base(execute)
        {
            this.Title = title;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in "Title" when the setter calls this. The null-conditional
            // skips the call when no handler is attached.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
