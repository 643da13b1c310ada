using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Mopups.Services;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// View model of the popup that asks how saved day presence is written into the lessons, and
    /// whether the hidden rooms get it too; the chosen options go to the page's save.
    /// </summary>
    public class PresenceRewriteViewModel : PropertyChangedBase
    {
        private readonly Func<PresenceRewriteType, bool, Task> _OnSave;
        private bool _IncludeHiddenRooms;

        public PresenceRewriteViewModel(Func<PresenceRewriteType, bool, Task> onSave)
        {
            _OnSave = onSave;
        }

        public bool IncludeHiddenRooms
        {
            get => _IncludeHiddenRooms;
            set => SetField(ref _IncludeHiddenRooms, value);
        }

        /// <summary>
        /// The command parameter is the rewrite type of the tapped option. The popup closes before
        /// the save runs.
        /// </summary>
        public ICommand SaveCommand => new Command<PresenceRewriteType>(async rewriteType =>
        {
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }

            if (_OnSave != null)
            {
                await _OnSave(rewriteType, IncludeHiddenRooms);
            }
        });

        public ICommand CancelCommand => new Command(async () =>
        {
            if (MopupService.Instance.PopupStack.Any())
            {
                await MopupService.Instance.PopAsync();
            }
        });
    }
}
