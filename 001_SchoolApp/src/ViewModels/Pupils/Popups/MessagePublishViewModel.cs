/*
 * Backs a popup with one yes/no option, whether to send a push, which defaults to on. Select hands
 * that choice to the constructor's callback and then closes the popup. Cancel only closes it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.ViewModels.Pupils.Popups
{
    public class MessagePublishViewModel : PropertyChangedBase
    {
        private Action<bool> _ApplyAction { get; set; }
        public Func<Task> CloseAction;
        
        private bool _SendPush;
        /// <summary>
        /// Each read of these properties builds a new Command.
        /// </summary>
        public ICommand CancelCommand => new Command(OnCancel);
        public ICommand SelectCommand => new Command(OnSelect);
        
        public MessagePublishViewModel(Action<bool> applyAction)
        {
            _ApplyAction     = applyAction;
            SendPush = true;
        }

        public bool SendPush {
            get => _SendPush;
            set => this.SetField(ref _SendPush, value);
        }
        
        private async void OnCancel()
        {
            // When no CloseAction is assigned, this awaits an already completed task, so nothing
            // happens.
            await (CloseAction?.Invoke() ?? Task.CompletedTask);

        }

        private async void OnSelect()
        {
            // The callback runs before the popup closes.
            _ApplyAction(SendPush);
            await (CloseAction?.Invoke() ?? Task.CompletedTask);
        }
        
        
    }
}
