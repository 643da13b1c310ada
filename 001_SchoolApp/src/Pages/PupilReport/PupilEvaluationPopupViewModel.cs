/*
 * Backs a popup for an evaluation report: it holds the report model, the discipline and evaluation
 * type lists, and a signed flag for binding. When the complete command runs, the caller's apply
 * callback fires first and then the popup's close callback is awaited.
 */
using MediaManager.Audio;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;

namespace SchoolApp.Pages.PupilReport
{
    public class PupilEvaluationPopupViewModel : PropertyChangedBase
    {
        public Action ApplyAction { get; private set; }
        /// <summary>
        /// The constructor does not set this, so whoever opens the popup must assign it, or
        /// completing will not close anything.
        /// </summary>
        public Func<Task> CloseAction;

        public PupilEvaluationPopupViewModel(Action applyAction, EvaluationReportModel model, List<DisciplineSimpleModel> disciplineList, List<EvaluationTypeModel> evaluationTypeList)
        {
            ApplyAction = applyAction;
            Model = model;
            DisciplineList = disciplineList;
            EvaluationTypeList = evaluationTypeList;

            // The signed flag is copied from the model once, when the view model is built.
            IsSigned = model.IsSigned;
        }

        private bool _IsSigned;
        public bool IsSigned
        {
            get => _IsSigned;
            set => SetField(ref _IsSigned, value);
        }
        public EvaluationReportModel Model { get; set; }
        public List<EvaluationTypeModel> EvaluationTypeList { get; set; }
        public List<DisciplineSimpleModel> DisciplineList { get; set; }

        /// <summary>
        /// Each read of this property builds a new Command around the same handler.
        /// </summary>
        public ICommand CompleteCommand => new Command(OnComplete);

        /// <summary>
        /// The apply callback runs before the close callback, and either one is skipped when it is
        /// null.
        /// </summary>
        private async void OnComplete()
        {
            if (ApplyAction != null)
            {
                ApplyAction();
            }

            if (CloseAction != null)
            {
                await CloseAction();
            }
        }
    }
}
