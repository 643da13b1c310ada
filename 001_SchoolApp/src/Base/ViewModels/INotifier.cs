/*
 * Both methods return INotifier, so notify and change calls can chain.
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
