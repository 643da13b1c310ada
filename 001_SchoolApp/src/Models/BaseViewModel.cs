/*
 * Base view model with busy-state and busy-message properties that raise change notifications for
 * binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SchoolApp.models
{
    public class BaseViewModel : ObservableObject
    {
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            set { SetProperty(ref _isBusy, value); }
        }

        private string _busyText = "讀取中...";
        public string BusyText
        {
            get { return _busyText; }
            set { SetProperty(ref _busyText, value); }
        }
    }
}
