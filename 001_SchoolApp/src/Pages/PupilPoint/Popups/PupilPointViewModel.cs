/*
 * A popup view model for adding or subtracting points for one pupil. The constructor preselects
 * the first point type, sets the header from the direction and sets the date to today. Choosing a
 * type, either from the constructor or through the picker callback, resets Point to that type's
 * minimum. OnSave sends a signed point to the pupil point service. If the service returns a
 * positive result, it runs the caller's reload callback and then closes the top popup.
 */
using Microsoft.Maui.Controls;
using Mopups.Services;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SchoolApp.Pages.PupilPoint.Popups;

public class PupilPointViewModel : BasePageModel
{
    #region view model fields

    // these params are obligatory to save point for pupil
    private readonly int _PupilID;
    /// <summary>
    /// Runs only after a save returns a positive result, and before the popup is closed.
    /// </summary>
    private readonly Action _ActionSave;
    /// <summary>
    /// Decides both the header text and whether the saved point is negated.
    /// </summary>
    private readonly ManipulationPointEnum _ManipulationPoint;

    private string _Header;

    private List<Models.PupilPointType> _PupilPointTypes;
    private Models.PupilPointType _SelectedPupilPointType;

    private DateTime _Date;

    private decimal _Point;

    private string _Comment;

    #endregion view model fields

    #region Constructors

    public PupilPointViewModel(List<Models.PupilPointType> _pupilPointTypes, Action actionSave, int pupilID, ManipulationPointEnum manipulationPoint)
    {
        PupilPointTypes = _pupilPointTypes;
        // An empty list gives null here, so Point stays zero and OnSave does nothing until a type
        // is picked.
        SelectedPupilPointType = PupilPointTypes.FirstOrDefault();

        Header = manipulationPoint == ManipulationPointEnum.Add ? ResourceStrings.AddPupilPoints : ResourceStrings.SubtractPupilPoints;
        Date = DateTime.Today;

        _PupilID = pupilID;
        _ActionSave = actionSave;
        _ManipulationPoint = manipulationPoint;
    }

    #endregion Constructors

    #region Commands

    public ICommand PupilPointTypeCommand
    {
        get
        {
            // A new Command is created each time the property is read.
            return new Command(async () => await OnPupilPointType());
        }
    }

    #endregion Commands

    #region Properties

    public string Header
    {
        get => _Header;
        set
        {
            _Header = value;
            RaisePropertyChanged(nameof(Header));
        }
    }

    public List<Models.PupilPointType> PupilPointTypes
    {
        get => _PupilPointTypes;
        set
        {
            _PupilPointTypes = value;
            RaisePropertyChanged(nameof(PupilPointTypes));
        }
    }

    public Models.PupilPointType SelectedPupilPointType
    {
        get => _SelectedPupilPointType;
        set
        {
            _SelectedPupilPointType = value;
            RaisePropertyChanged(nameof(SelectedPupilPointType));

            // Any Point the user typed is overwritten with the new type's Min whenever the type
            // changes; a null selection leaves Point unchanged.
            if (SelectedPupilPointType != null)
            {
                Point = SelectedPupilPointType.Min;
            }
        }
    }

    public DateTime Date
    {
        get => _Date;
        set
        {
            _Date = value;
            RaisePropertyChanged(nameof(Date));
        }
    }

    public decimal Point
    {
        get => _Point;
        set
        {
            _Point = value;
            RaisePropertyChanged(nameof(Point));
        }
    }

    public string Comment
    {
        get => _Comment;
        set
        {
            _Comment = value;
            RaisePropertyChanged(nameof(Comment));
        }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// async void, so the caller cannot await it, and an exception thrown by the service call is
    /// not passed back to it.
    /// </summary>
    protected override async void OnSave()
    {
        if (SelectedPupilPointType != null)
        {
            // For a subtraction, a Point of 5 is sent as -5. The date is written month first in
            // the invariant culture, so the separators stay slashes whatever the device culture
            // is.
            var modelToSave = new PupilPointSaveModel
            {
                Point = (_ManipulationPoint == ManipulationPointEnum.Add ? Point : -1 * Point),
                DateString = Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                Comment = Comment,
                PointTypeID = SelectedPupilPointType.ID,
                PupilID = _PupilID
            };

            var apiResult = await ServiceHelper.GetService<IPupilPointService>().SavePupilPoint(modelToSave);

            // A null result, or a Content of zero or less, counts as failure: the popup stays open
            // and the callback is not run.
            if (apiResult?.Content > 0)
            {
                //reload data
                _ActionSave();

                // The top popup is popped without animation, and only when the stack is not empty.
                if (MopupService.Instance.PopupStack.Any())
                {
                    await MopupService.Instance.PopAsync(false);
                }
            }
        }
    }

    private async Task OnPupilPointType()
    {
        // The picker is not shown when there are no types.
        if (PupilPointTypes != null && PupilPointTypes.Any())
        {
            var itemModelsList = PupilPointTypes.Select(x => new ItemModel
            {
                ItemID = x.ID,
                ItemName = x.Name,
                IsSelected = x.ID == SelectedPupilPointType?.ID,
                FilterType = FilterType.None
            })
             .ToList();


            if (itemModelsList.Any())
            {
                // Null when nothing is selected yet, so the picker opens with no preselected item.
                var selItem = itemModelsList.FirstOrDefault(x => x.ItemID == SelectedPupilPointType?.ID);

                ItemFilterPickerModel picker = new ItemFilterPickerModel();

                picker.Init(itemModelsList, selItem, ResourceStrings.ReportTypes, ResourceStrings.ReportTypes, (ItemModel item) =>
                {
                    // Maps the picked ItemID back to its type; if no ID matches, the selection
                    // becomes null and Point keeps its last value.
                    SelectedPupilPointType = PupilPointTypes.FirstOrDefault(x => x.ID == item.ItemID);

                    return Task.CompletedTask;
                });

                await picker.ShowPicker();
            }
        }
    }
    #endregion Methods
}
