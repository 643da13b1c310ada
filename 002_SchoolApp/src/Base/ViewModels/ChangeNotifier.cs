/*
 * Two INotifier implementations for chaining after a property set. NoChangeNotifier ignores every
 * call. ChangeNotifier raises a change for each given name through its callback and runs OnChange
 * actions at once.
 */
using System;

namespace SchoolApp.Base.ViewModels
{
    public class NoChangeNotifier : INotifier
    {
        public INotifier OnChange(Action action)
        {
            return this;
        }

        public INotifier Notify(params string[] propertyNames)
        {
            return this;
        }
    }

    public class ChangeNotifier : INotifier
    {
        Action<string, bool> _NotifyAction { get; }

        public ChangeNotifier(Action<string, bool> notifyAction)
        {
            this._NotifyAction = notifyAction;
        }

        public INotifier Notify(params string[] propertyNames)
        {
            foreach (var prop in propertyNames)
            {
                // Passes true, so each name counts as a modification for change tracking.
                this._NotifyAction(prop, true);
            }

            return this;
        }

        public INotifier OnChange(Action action)
        {
            action();

            return this;
        }
    }
}
