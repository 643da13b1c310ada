/*
 * Both methods return INotifier, so calls can be chained, as in Notify(...).OnChange(...).
 */
using System;

namespace SchoolApp.Base.ViewModels
{
    public interface INotifier
    {
        INotifier Notify(params string[] propertyNames);

        INotifier OnChange(Action action);
    }
}
