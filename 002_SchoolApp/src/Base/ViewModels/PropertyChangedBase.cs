/*
 * Implements INotifyPropertyChanged with one-shot change tracking. While TrackChanges is set, the
 * first notification that marks a modification clears the flag and invokes OnChanged. Every
 * notification still raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SchoolApp.Base.ViewModels
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public bool TrackChanges { get; set; }

        public Action OnChanged { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName, bool modified = true)
        {
            if (this.TrackChanges && modified)
            {
                // Cleared before OnChanged runs, so a property set inside OnChanged cannot invoke
                // it a second time.
                this.TrackChanges = false;

                OnChanged?.Invoke();
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected INotifier SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        { 
            // Equals handles nulls. The field is written and PropertyChanged raised even when
            // unchanged, but with modified false, so tracking is not triggered.
            bool changed = !Equals(value, field);
            field = value;
            OnPropertyChanged(propertyName, changed);

            return new ChangeNotifier(OnPropertyChanged);
        }

        protected INotifier SetProperty<T>(Func<T> getProperty, Action<T> setProperty, T value, string propertyName)
        {
            setProperty(value);
            OnPropertyChanged(propertyName);

            return new ChangeNotifier(OnPropertyChanged);
        }
    }
}
