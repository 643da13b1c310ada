/*
 * Loads the user's classes once, on the first appearance, and fills a class picker with them. It
 * reports the chosen class ID to whoever subscribed to ClassIDSelected. A class set through
 * OpenClass before that first appearance is preselected; otherwise the first class is chosen.
 * Later picker choices go through ApplySelection, which raises the callback only when the choice
 * differs from the current one. The top menu button opens the pupil list page.
 */
using Command = Microsoft.Maui.Controls.Command;
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using SchoolApp.Models.PickerModels;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System;
using System.Linq;
using SchoolApp.Resx;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Page;
using SchoolApp.Pages.Pupils;

namespace SchoolApp.ViewModels.Pupils;

public class ClassWallWebViewModel : BasePageModel
{
    /// <summary>
    /// Raised with the class ID once after the first load and again on each changed picker
    /// selection; if nothing is subscribed, the invoke does nothing.
    /// </summary>
    public Action<int> ClassIDSelected;

    private bool _IsInitialized = false;
    private SelectedFilter SelectedFilter;
    /// <summary>
    /// Read only during the first load, so calling OpenClass after initialization has no effect on
    /// the selection.
    /// </summary>
    private int? selectClassID = null;

    public override void Init(object initData)
    {
        base.Init(initData);
        FilterModel = new ItemFilterPickerModel();

        TopMenuCommands = new List<TopMenuCommand>()
        {
            new TopMenuCommand("\uf0c0", new Command(OnShowPupils)),
        };
    }

    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);

        if (!_IsInitialized)
        {
            using var helper = new BusyHelper(this, ResourceStrings.View_Loading);

            var classes = await ServiceHelper.GetService<IPupilService>()
                                             .GetAllListByUser(false, ClassPupilGetType.WithPupils);

            if (classes != null && classes.Any())
            {
                List<ItemModel> items = classes.Select(x => new ItemModel()
                {
                    ItemID = x.ClassID,
                    ItemName = x.Name,
                    FilterType = FilterType.None
                }).ToList();

                // Example: with classes 3 and 7 and selectClassID 7, class 7 is chosen; if
                // selectClassID is 9 and no class 9 exists, the first class, 3, is used.
                var selectedItem = selectClassID.HasValue && items.Any(x => x.ItemID == selectClassID) ? items.First(x => x.ItemID == selectClassID) : items[0];

                SelectedFilter = new SelectedFilter()
                {
                    SelectedID = selectedItem.ItemID,
                    SelectedType = selectedItem.FilterType
                };

                ((ItemFilterPickerModel)FilterModel).Init(items, selectedItem, LocalizationHelper.Class, LocalizationHelper.Classes, ApplySelection);

                RefreshItems();
            }

            // Set even when no classes came back, so the fetch is not repeated on later
            // appearances.
            _IsInitialized = true;
        }
    }

    public void OpenClass(int classID)
    {
        selectClassID = classID;
    }

    private void RefreshItems()
    {
        if (SelectedFilter != null)
        {
            OnClassIDSelected();
        }
    }

    private Task ApplySelection(ItemModel item)
    {
        // Reselecting the current class skips the callback, so subscribers are not notified twice
        // for the same class.
        if (SelectedFilter.SelectedType != item.FilterType || SelectedFilter.SelectedID != item.ItemID)
        {
            SelectedFilter = new SelectedFilter()
            {
                SelectedID = item.ItemID,
                SelectedType = item.FilterType
            };

            OnClassIDSelected();
        }

        return Task.CompletedTask;
    }

    private void OnClassIDSelected()
    {
        ClassIDSelected?.Invoke(SelectedFilter.SelectedID);
    }

    private async void OnShowPupils()
    {
        await this.PushPageModel<PupilClassViewModel, PupilClassPage>();
    }
}
