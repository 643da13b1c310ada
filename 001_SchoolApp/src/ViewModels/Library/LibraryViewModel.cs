/*
 * Loads the library catalogue through ILibraryService and shows a filtered list of resources on
 * the page. OnAppearing stores the received data, resets the category, type and tag filters,
 * rebuilds the list on the main thread, and raises a popup naming any resources that have to be
 * returned. The filter top-menu command builds picker lists from the stored data and opens a
 * popup. The popup reports the user's choices through OnSelectedChanged, which stores them and
 * reruns FilterList. FilterList turns each raw model into a display item through
 * ToLibraryResourceInfo, which looks up category, type and tag names in the same stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Page;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Pages.Library.Popups;
using SchoolApp.Resx;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using System.Collections.ObjectModel;

namespace SchoolApp.ViewModels.Library
{
    public class LibraryViewModel : BasePageModel
    {
        /// <summary>
        /// -1 means no category filter, 0 means only resources whose category is null, and any
        /// other value must equal the resource's category ID.
        /// </summary>
        private int _LibraryCategoryID;

        /// <summary>
        /// -1 means every resource type; any other value must equal the resource's type ID exactly.
        /// </summary>
        private int _LibraryResourceTypeID;

        private PreventMultipleOpenLock _PreventMultipleOpenLock;

        /// <summary>
        /// Last non-null data from the service; while it is null, FilterList leaves Items
        /// untouched.
        /// </summary>
        private LibraryResourceInfoData _LibraryResourceInfoData;

        private ObservableCollection<LibraryResourceInfo> _Items;

        public LibraryViewModel()
        {
            _PreventMultipleOpenLock = new();
        }

        /// <summary>
        /// After the first load, FilterList refills this same collection in place, so the setter
        /// only raises a change when the collection is first created.
        /// </summary>
        public ObservableCollection<LibraryResourceInfo> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        private bool _IsSearchVisible;

        public bool IsSearchVisible
        {
            get
            {
                return _IsSearchVisible;
            }
            set
            {
                _IsSearchVisible = value;
                RaisePropertyChanged(nameof(IsSearchVisible));
            }
        }

        /// <summary>
        /// With Or, an item needs at least one selected tag; otherwise it needs every selected tag.
        /// Until the popup reports a choice, this holds the enum's default value.
        /// </summary>
        private FilterTagStrategy _FilterTagStrategy;

        /// <summary>
        /// Tag ID and name pairs, rebuilt on each load and handed to the filter popup.
        /// </summary>
        public List<LibraryTag> _LibraryTags = new();

        /// <summary>
        /// An empty list turns tag filtering off in FilterList.
        /// </summary>
        private List<int> _SelectedLibraryTagIDs = new();

        public override void Init(object initData)
        {
            base.Init(initData);

            TopMenuCommands = new List<TopMenuCommand>
            {
                new TopMenuCommand(
                    "\xf0b0",
                    new Command(async () => await OnFilterOpen())),
                new TopMenuCommand(
                    "\xf002",
                    new Command(OnSearchOpen)),
            };
        }

        public async Task OnAppearing()
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                await ServiceHelper.GetService<ILibraryService>().GetLibrary(async libraryResourceInfoData =>
                {
                    // A null result keeps the previous data, filters and list as they were.
                    if (libraryResourceInfoData == null)
                    {
                        return;
                    }

                    // Each successful load clears every filter, so a reload shows the full list
                    // again.
                    _LibraryCategoryID = -1;

                    _LibraryResourceTypeID = -1;

                    _LibraryResourceInfoData = libraryResourceInfoData;

                    _LibraryTags = _LibraryResourceInfoData.LibraryTagList?.Select(x => new LibraryTag
                    {
                        ID = x.ID,
                        Name = x.Name,
                    }).ToList() ?? new List<LibraryTag>();

                    _SelectedLibraryTagIDs = new List<int>();

                    // FilterList changes Items, which the page binds to, so it runs on the main
                    // thread.
                    await MainThread.InvokeOnMainThreadAsync(FilterList);

                    // Sorted alphabetically; if the resource list is null, this becomes an empty
                    // list and no popup is shown.
                    var bookNamesToReturn = _LibraryResourceInfoData.LibraryResourceInfoList?.Where(x => x.HaveToReturn)?.Select(x => x.Name)?.OrderBy(x => x)?.ToList() ?? new List<string>();

                    if (bookNamesToReturn.Any())
                    {
                        await MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            // The names are joined with "; ", so resources "A" and "B" appear as
                            // "A; B" after the message text.
                            await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(new InformationViewModel(
                                ResourceStrings.BooksToBeReturned,
                                $"{ResourceStrings.BooksForWhichTheDeadlineForReadingHasExpired} {string.Join("; ", bookNamesToReturn)}")));
                        });
                    }
                });
            }
        }

        public void FilterList()
        {
            if (_LibraryResourceInfoData != null)
            {
                // Trace: with category -1 every item passes; with 0 only items whose category is
                // null (or 0) pass; with 5 only items with category 5 pass, and null-category
                // items fail because null != 5 and the filter is not 0. The type check then
                // applies -1 or an exact match in the same way.
                var libraryResourceInfoList =
                    _LibraryResourceInfoData.LibraryResourceInfoList
                    ?.Where(x => !(_LibraryCategoryID != -1 && (x.LibraryCategoryID != _LibraryCategoryID && (_LibraryCategoryID != 0 || x.LibraryCategoryID != null))) && !(_LibraryResourceTypeID != -1 && x.LibraryResourceTypeID != _LibraryResourceTypeID))
                    ?.Select(x => ToLibraryResourceInfo(x))
                    ?.ToList()
                    ?? new List<LibraryResourceInfo>();

                // Example: with selected tags {1,2}, an item tagged {2,7} passes Or but fails And.
                // When any tag is selected, items without tags are dropped in both modes.
                if (_SelectedLibraryTagIDs.Any())
                {
                    if (_FilterTagStrategy == FilterTagStrategy.Or)
                    {
                        libraryResourceInfoList = libraryResourceInfoList.Where(x => x.LibraryTagIDs != null && x.LibraryTagIDs.Any() && x.LibraryTagIDs.Any(y => _SelectedLibraryTagIDs.Contains(y))).ToList();
                    }
                    else
                    {
                        libraryResourceInfoList = libraryResourceInfoList.Where(x => x.LibraryTagIDs != null && x.LibraryTagIDs.Any() && _SelectedLibraryTagIDs.All(y => x.LibraryTagIDs.Contains(y))).ToList();
                    }
                }

                // Later runs call Clear and Add on the same instance, so bound views get
                // collection-change events instead of a new reference.
                if (Items == null)
                {
                    Items = new(libraryResourceInfoList);
                }
                else
                {
                    Items.Clear();

                    foreach (var item in libraryResourceInfoList)
                    {
                        Items.Add(item);
                    }
                }
            }
        }

        private void OnSearchOpen()
        {
            IsSearchVisible = !IsSearchVisible;
        }

        private async Task OnFilterOpen()
        {
            await _PreventMultipleOpenLock.Execute(async () =>
            {
                // Categories are sorted by name; resource types below keep their source order.
                var libraryCategoryList = _LibraryResourceInfoData.LibraryCategoryList?.OrderBy(x => x.Name).Select(x => new ItemModel
                {
                    ItemID = x.ID,
                    ItemName = x.Name,
                    FilterType = FilterType.None,
                }).ToList() ?? new List<ItemModel>();

                // The "All" entry uses -1, which FilterList reads as no category filter.
                libraryCategoryList.Insert(0, new ItemModel
                {
                    ItemID = -1,
                    ItemName = ResourceStrings.All,
                    FilterType = FilterType.None,
                });

                // The "Without category" entry, ID 0, is offered only when at least one resource
                // has a null category, which matches FilterList's handling of 0.
                if (_LibraryResourceInfoData.LibraryResourceInfoList != null && _LibraryResourceInfoData.LibraryResourceInfoList.Any(x => x.LibraryCategoryID == null))
                {
                    libraryCategoryList.Add(new ItemModel
                    {
                        ItemID = 0,
                        ItemName = ResourceStrings.WithoutCategory,
                        FilterType = FilterType.None,
                    });
                }

                var libraryResourceTypeList = _LibraryResourceInfoData.LibraryResourceTypeList?.Select(x => new ItemModel
                {
                    ItemID = x.ID,
                    ItemName = x.Name,
                    FilterType = FilterType.None,
                }).ToList() ?? new List<ItemModel>();

                libraryResourceTypeList.Insert(0, new ItemModel
                {
                    ItemID = -1,
                    ItemName = ResourceStrings.All,
                    FilterType = FilterType.None,
                });

                // The current selections are passed in so the popup opens showing them; the user's
                // new choices come back through OnSelectedChanged.
                await PopupPageNavigation.NavigateAsync(new LibraryFilterPopupPage(
                    new LibraryFilterViewModel(
                        libraryTags: _LibraryTags,
                        selectedLibraryTagIDs: _SelectedLibraryTagIDs,
                        filterTagStrategy: _FilterTagStrategy,
                        libraryCategories: libraryCategoryList,
                        selectedCategoryID: _LibraryCategoryID,
                        libraryResourceTypes: libraryResourceTypeList,
                        selectedLibraryResourceTypeID: _LibraryResourceTypeID,
                        onSelectedChanged: OnSelectedChanged)));
            });
        }

        /// <summary>
        /// Replaces all four filter values with the popup's values and then rebuilds the list right
        /// away.
        /// </summary>
        private void OnSelectedChanged(List<int> selectedLibraryTagIDs, FilterTagStrategy filterTagStrategy, int libraryCategoryID, int libraryResourceTypeID)
        {
            _SelectedLibraryTagIDs = selectedLibraryTagIDs;

            _FilterTagStrategy = filterTagStrategy;

            _LibraryCategoryID = libraryCategoryID;

            _LibraryResourceTypeID = libraryResourceTypeID;

            FilterList();
        }

        private LibraryResourceInfo ToLibraryResourceInfo(LibraryResourceInfoModel model)
        {
            // Uses the cover's preview URL, or an empty string when there is no cover or no
            // storage model.
            var imageSource = (model.Cover != null ? model.Cover.ToExtended() : new ExtendedFileStorageModel()).FileStorageModel?.PreviewStorageURL ?? "";

            // The category and type names are null when no entry has a matching ID, including when
            // the resource's category is null.
            var category = _LibraryResourceInfoData?.LibraryCategoryList?.Where(x => x.ID == model.LibraryCategoryID)?.FirstOrDefault()?.Name;

            var libraryResourceType = _LibraryResourceInfoData?.LibraryResourceTypeList?.Where(x => x.ID == model.LibraryResourceTypeID)?.FirstOrDefault()?.Name;

            // Gives an empty list when the model has no tags, but null when the data holds no tag
            // list.
            var tags = model.LibraryTagIDs != null && model.LibraryTagIDs.Any() ? _LibraryResourceInfoData?.LibraryTagList?.Where(x => model.LibraryTagIDs.Contains(x.ID))?.Select(x => x.Name)?.ToList() : new List<string>();

            var libraryResourceInfo = new LibraryResourceInfo
            {
                ID = model.ID,

                Name = model.Name,

                Author = model.Author,

                Description = model.Description,

                Edition = model.Edition,

                Year = model.Year != null ? model.Year.Value.ToString() : string.Empty,

                Position = model.Position,

                PagesNumber = model.PagesNumber,

                ImageSource = imageSource,

                LibraryTagIDs = model.LibraryTagIDs ?? new List<int>(),

                Status = model.Status,

                Count = model.Count,

                AvailableCount = model.AvailableCount,

                BorrowedCount = model.BorrowedCount,

                AwaitingConfirmationCount = model.AwaitingConfirmationCount,

                Category = category,

                LibraryResourceType = libraryResourceType,

                Tags = tags,
            };

            // If Count is above 0 and a return date exists, the message shows the date as
            // dd.MM.yyyy. If Count is 0 or less, the message says the item is unavailable. If
            // Count is positive and there is no return date, no message is set.
            if (libraryResourceInfo.Count > 0)
            {
                if (model.ReturnDate.HasValue)
                {
                    libraryResourceInfo.InfoMessage = $"{ResourceStrings.EstimatedTimeOfAvailability} - {model.ReturnDate.Value.ToString("dd.MM.yyyy")}";
                }
            }
            else
            {
                libraryResourceInfo.InfoMessage = ResourceStrings.MaterialsAreNotAvailable;
            }

            // Called last, after every property including InfoMessage is assigned.
            libraryResourceInfo.Init();

            return libraryResourceInfo;
        }

    }
}
