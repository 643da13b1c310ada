/*
 * Loads every class with its pupils once, on the first appearance, and keeps the result in
 * classPupils. It builds a class picker from it that defaults to the first class and shows that
 * class's pupils in Items, sorted by full name. Changing the class re-filters the cached data
 * without fetching again. Tapping a pupil opens the profile page with photo editing turned off,
 * and a flag ignores taps while that navigation is running.
 */
using Acr.UserDialogs;
using Command = Microsoft.Maui.Controls.Command;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Pupils;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;

using Avatar = SchoolApp.Models.Avatar;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SchoolApp.Base.Localization;
using SchoolApp.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace SchoolApp.ViewModels.Pupils;

public class PupilClassViewModel : BasePageModel
{
    private bool _IsInitialized = false;
    private bool _isNavigating = false;
    /// <summary>
    /// Bound list of the selected class's pupils, replaced in place by filterPupilList.
    /// </summary>
    private ObservableCollection<Pupil> _Items;
    /// <summary>
    /// Cache of the server result that filterPupilList reads on every class change; it stays null
    /// if the fetch returned nothing.
    /// </summary>
    private List<ClassPupilModel> classPupils;
    private SelectedFilter SelectedFilter;

    public ObservableCollection<Pupil> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged(nameof(Items));
        }
    }

    public override void Init(object initData)
    {
        Items = new ObservableCollection<Pupil>();

        base.Init(initData);
        FilterModel = new ItemFilterPickerModel();
    }

    /// <summary>
    /// Each read of this property creates a new Command instance.
    /// </summary>
    public ICommand OpenPupilProfileCommand => new Command<Pupil>(OnOpenPupilProfile);

    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);

        if (!_IsInitialized)
        {
            using var helper = new BusyHelper(this, ResourceStrings.View_Loading);

            // This local shadows the field; the field is assigned only when the result has at
            // least one class.
            var classPupils = await ServiceHelper.GetService<IPupilService>().GetAllByUser(true, ClassPupilGetType.All, false);
            if (classPupils != null && classPupils.Any())
            {
                this.classPupils = classPupils;

                List<ItemModel> items = classPupils.Select(x => new ItemModel()
                {
                    ItemID = x.ClassID,
                    ItemName = x.Name,
                    FilterType = FilterType.None
                }).ToList();

                var selectedItem = items[0];
                SelectedFilter = new SelectedFilter()
                {
                    SelectedID = selectedItem.ItemID,
                    SelectedType = selectedItem.FilterType
                };

                ((ItemFilterPickerModel)FilterModel).Init(items, selectedItem, LocalizationHelper.Class, LocalizationHelper.Classes, applySelection);

                filterPupilList();
            }

            _IsInitialized = true;
        }
    }

    private void filterPupilList()
    {
        if (SelectedFilter != null)
        {
            var selectedClassID = SelectedFilter.SelectedID;
            // If the selected class is not in the cache, FirstOrDefault yields null and the
            // null-conditional chain makes pupilList null.
            var selectedClass = classPupils.FirstOrDefault(x => x.ClassID == selectedClassID);
            // Each pupil entry is mapped to a Pupil. Missing custom data or document lists become
            // empty lists, and "True"/"False" custom values are localized. The avatar takes the
            // preview URL when present, otherwise the full storage URL.
            var pupilList = selectedClass?.PupilList.Select(x => new Pupil
            {
                Id = x.ID,
                Birthday = x.Birthday,
                FullName = x.FullName,
                ClassId = x.ClassID,
                Class = new Class { Id = selectedClass.ClassID, Name = selectedClass.Name },
                ParentIds = x.Parents,
                CustomData = x.CustomData?.Select(c => new PupilCustomData(c.Name, GetCustomDataValue(c.Value)))?.ToList() ?? new List<PupilCustomData>(),
                Documents = x.Documents?.Select(d => new PupilDocument { Name = d.Name, Url = d.StorageURL })?.ToList() ?? new List<PupilDocument>(),
                Photo = x.Photo,
                PersonCode = x.PersonCode,
                Avatar = Avatar.GetAvatar(x.FullName, x.Photo?.PreviewStorageURL ?? x.Photo?.StorageURL, x.Photo?.StorageURL)
            })
            ?.OrderBy(x => x.FullName).ToList();

            if (Items == null)
            {
                Items = new ObservableCollection<Pupil>(pupilList);
            }
            else
            {
                // Clearing and refilling keeps the same collection instance that Init created and
                // the view is bound to.
                Items.Clear();
                foreach (var item in pupilList)
                {
                    Items.Add(item);
                }
            };

            // IsEmpty turns true when the selected class has no pupils, so the view can show its
            // empty state.
            IsEmpty = !Items?.Any() ?? true;
        }
    }

    private string GetCustomDataValue(string value)
    {
        // The match is exact and case-sensitive: "True" becomes the localized Yes, "true" is
        // returned unchanged.
        if (value == "True")
        {
            return ResourceStrings.Yes;
        }
        else if (value == "False")
        {
            return ResourceStrings.No;
        }

        return value;
    }

    private Task applySelection(ItemModel item)
    {
        // Picking the class already shown does nothing, which avoids clearing and rebuilding
        // Items.
        if (SelectedFilter.SelectedType != item.FilterType || SelectedFilter.SelectedID != item.ItemID)
        {
            SelectedFilter = new SelectedFilter()
            {
                SelectedID = item.ItemID,
                SelectedType = item.FilterType
            };

            filterPupilList();
        }

        return Task.CompletedTask;
    }

    private async void OnOpenPupilProfile(Pupil pupil)
    {
        if (_isNavigating)
            return; // Předejde opětovnému kliknutí během navigace

        try
        {
            _isNavigating = true;

            await this.PushPageModel<PupilProfileViewModel, PupilProfilePage>(
                new PupilProfileInitialData { Pupil = pupil, IsPhotoEditable = false }
            );
        }
        finally
        {
            // The flag is reset in finally, so a failed push does not block later taps.
            _isNavigating = false;
        }
    }
}
