/*
 * Backs a single-choice popup built from the options, a caption and a callback. The change-state
 * command marks exactly one option as selected. The save command hands that option to the callback
 * and closes the topmost popup through MopupService.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Mopups.Services;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Popups
{
    public class SelectionViewModel: PropertyChangedBase
    {
        public System.Action<SelectionItemModel> ApplyAction { get; private set; }
        public bool ShowAllOption { get; private set; }

        private string _Caption;

        private List<SelectionItemModel> _Models;

        public SelectionViewModel(List<SelectionItemModel> options, System.Action<SelectionItemModel> applyAction, string caption)
        {
            this.ApplyAction = applyAction;
            this.Models = options;
            this.Caption = caption;
        }

        public string Caption
        {
            get
            {
                return _Caption;
            }

            set
            {
                SetField(ref _Caption, value);
            }
        }

        public List<SelectionItemModel> Models
        {
            get
            {
                return _Models;
            }

            set
            {
                SetField(ref _Models, value);
            }
        }

        /// <summary>
        /// Each read builds a new Command, so two reads return distinct command objects.
        /// </summary>
        public ICommand ChangeStateCommand
        {
            get
            {
                return new Command<SelectionItemModel>(this.OnChangeState);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(this.OnSave);
            }
        }

        private async void OnSave()
        {
            // FirstOrDefault yields null when nothing is selected, and the callback is then called
            // with null.
            SelectionItemModel option = this.Models.FirstOrDefault(x => x.IsSelected);

            if (this.ApplyAction != null)
            {
                ApplyAction(option);
            }

            await MopupService.Instance.PopAsync();
        }

        private void OnChangeState(SelectionItemModel option)
        {
            foreach (SelectionItemModel model in Models)
            {
                // Example: with A selected, passing C sets A and B to false and C to true; a null
                // parameter clears every item.
                model.IsSelected = model == option;
            }
        }
    }
}
