/*
 * Backs a library filter popup: it holds the tag, category and resource-type lists with their
 * current selections and reports each change through a callback. The constructor builds the lists
 * and restores the earlier selections from IDs. Afterwards, every selection setter and every add
 * or remove on the selected-tag collection goes through SelectedChanged. That method packs the
 * whole filter state into one callback call.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.ViewModels.Library;
using SchoolApp.Models;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System;
using System.Linq;
using SchoolApp.Models.PickerModels;

namespace SchoolApp.Pages.Library.Popups
{
    public class LibraryFilterViewModel : BasePageModel
    {
        #region Properties
        ObservableCollection<LibraryTag> _LibraryTags;
        public ObservableCollection<LibraryTag> LibraryTags
        {
            get => _LibraryTags;
            set
            {
                _LibraryTags = value;
                RaisePropertyChanged(nameof(LibraryTags));
            }
        }

        ObservableCollection<LibraryTag> _SelectedLibraryTags;
        public ObservableCollection<LibraryTag> SelectedLibraryTags
        {
            get => _SelectedLibraryTags;
            set
            {
                _SelectedLibraryTags = value;
                RaisePropertyChanged(nameof(SelectedLibraryTags));
            }
        }

        ObservableCollection<ItemModel> _LibraryCategories;
        public ObservableCollection<ItemModel> LibraryCategories
        {
            get => _LibraryCategories;
            set
            {
                _LibraryCategories = value;
                RaisePropertyChanged(nameof(LibraryCategories));
            }
        }

        ItemModel _SelectedCategory;
        public ItemModel SelectedCategory
        {
            get => _SelectedCategory;
            set
            {
                _SelectedCategory = value;
                RaisePropertyChanged(nameof(SelectedCategory));
                // Changing the category reports the whole filter again, not just the category.
                SelectedChanged();
            }
        }

        ObservableCollection<ItemModel> _LibraryResourceTypes;
        public ObservableCollection<ItemModel> LibraryResourceTypes
        {
            get => _LibraryResourceTypes;
            set
            {
                _LibraryResourceTypes = value;
                RaisePropertyChanged(nameof(LibraryResourceTypes));
            }
        }

        ItemModel _SelectedResourceType;
        public ItemModel SelectedResourceType
        {
            get => _SelectedResourceType;
            set
            {
                _SelectedResourceType = value;
                RaisePropertyChanged(nameof(SelectedResourceType));
                SelectedChanged();
            }
        }

        /// <summary>
        /// Paired with ContainsAll. Setting one does not clear the other here, so the reported
        /// strategy depends on this flag alone (see SelectedChanged).
        /// </summary>
        bool _ContainsAtLeastOne;
        public bool ContainsAtLeastOne
        {
            get => _ContainsAtLeastOne;
            set
            {
                _ContainsAtLeastOne = value;
                RaisePropertyChanged(nameof(ContainsAtLeastOne));
                SelectedChanged();
            }
        }

        bool _ContainsAll;
        public bool ContainsAll
        {
            get => _ContainsAll;
            set
            {
                _ContainsAll = value;
                RaisePropertyChanged(nameof(ContainsAll));
                SelectedChanged();
            }
        }

        /// <summary>
        /// Receives the selected tag IDs, the tag-matching strategy, the category ItemID and the
        /// resource-type ItemID, with -1 for a missing category or type.
        /// </summary>
        public Action<List<int>, FilterTagStrategy, int, int> OnSelectedChanged;
        #endregion

        #region Constructor
        public LibraryFilterViewModel(
            List<LibraryTag> libraryTags,
            List<int> selectedLibraryTagIDs,
            FilterTagStrategy filterTagStrategy,
            List<ItemModel> libraryCategories,
            int selectedCategoryID,
            List<ItemModel> libraryResourceTypes,
            int selectedLibraryResourceTypeID,
            Action<List<int>, FilterTagStrategy, int, int> onSelectedChanged
            )
        {
            // Each of these setters runs SelectedChanged, but nothing is reported yet because the
            // callback is still null.
            ContainsAtLeastOne = (filterTagStrategy == FilterTagStrategy.ContainsAtLeastOne);
            ContainsAll = (filterTagStrategy == FilterTagStrategy.ContainsAll);

            LibraryTags = new ObservableCollection<LibraryTag>(libraryTags);
            // Keeps the same LibraryTag instances in libraryTags order. IDs with no matching tag
            // are dropped, and a repeated ID adds no second entry.
            SelectedLibraryTags = new ObservableCollection<LibraryTag>(libraryTags.Where(x => selectedLibraryTagIDs.Contains(x.ID)).ToList());

            LibraryCategories = new ObservableCollection<ItemModel>(libraryCategories);
            // Becomes null when no category has that ID, which is later reported as -1.
            SelectedCategory = LibraryCategories.Where(x => x.ItemID == selectedCategoryID).FirstOrDefault();

            LibraryResourceTypes = new ObservableCollection<ItemModel>(libraryResourceTypes);
            SelectedResourceType = LibraryResourceTypes.Where(x => x.ItemID == selectedLibraryResourceTypeID).FirstOrDefault();

            // Only this collection instance is watched, so adding or removing tags triggers a
            // report. A collection assigned later through the setter would not be watched.
            SelectedLibraryTags.CollectionChanged += SelectedLibraryTags_CollectionChanged;

            // Assigned last so that the setter calls above stay silent. With a null callback,
            // ?.Invoke also skips evaluating its arguments, which avoids reading
            // SelectedLibraryTags before it exists.
            OnSelectedChanged = onSelectedChanged;
        }
        #endregion

        #region Events
        void SelectedLibraryTags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedChanged();
        }
        #endregion

        #region Methods
        void SelectedChanged()
        {
            // The strategy falls back to ContainsAll whenever ContainsAtLeastOne is false. For
            // example, with category ItemID 3 selected and no resource type, the call passes 3 and
            // -1.
            OnSelectedChanged?.Invoke(SelectedLibraryTags.Select(x => x.ID).ToList(), ContainsAtLeastOne ? FilterTagStrategy.ContainsAtLeastOne : FilterTagStrategy.ContainsAll, SelectedCategory?.ItemID ?? -1, SelectedResourceType?.ItemID ?? -1);
        }
        #endregion
    }
}
