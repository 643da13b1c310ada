using System.Collections.ObjectModel;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using SchoolApp.RestService;
using System.Linq;
using SchoolApp.Resx;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.ViewModels.Library
{
    /// <summary>
    /// Lists the library items that are out on loan, with their borrowers. When built with a
    /// resource ID and an action (a scanned return or confirm code), it also opens that resource
    /// once after the list loads.
    /// </summary>
    public class BorrowedLibraryViewModel : SchoolApp.Base.ViewModels.BasePageModel
    {
        private int? _LibraryResourceID;
        private string _UserID;
        private LibraryResourceInfoAction _Action;
        private BorrowedLibraryResourceInfoData _BorrowedLibraryResourceInfoData;
        private ObservableCollection<BorrowedLibraryResourceInfo> _Items;
        private bool _IsSearchVisible;

        public ObservableCollection<BorrowedLibraryResourceInfo> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public bool IsSearchVisible
        {
            get => _IsSearchVisible;
            set
            {
                _IsSearchVisible = value;
                RaisePropertyChanged(nameof(IsSearchVisible));
            }
        }

        /// <summary>
        /// All arguments are optional. With no resource ID, appearing only loads the list.
        /// </summary>
        public BorrowedLibraryViewModel(
            int? libraryResourceID = null,
            string userID = null,
            LibraryResourceInfoAction action = LibraryResourceInfoAction.None)
        {
            _LibraryResourceID = libraryResourceID;
            _UserID = userID;
            _Action = action;
            IsSearchVisible = false;
        }

        public async Task OnAppearing()
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                await ServiceHelper.GetService<ILibraryService>().GetBorrowedLibrary(async borrowedLibraryResourceInfoData =>
                {
                    if (borrowedLibraryResourceInfoData != null)
                    {
                        _BorrowedLibraryResourceInfoData = borrowedLibraryResourceInfoData;
                        FilterList();

                        // The resource is opened only after the list is filled, and only once.
                        if (_LibraryResourceID.HasValue)
                        {
                            // Taken and cleared before the lookup: the callback runs again with
                            // the server's list while this one waits.
                            var libraryResourceID = _LibraryResourceID;
                            var action = _Action;
                            _LibraryResourceID = null;
                            _Action = LibraryResourceInfoAction.None;

                            var result = await ServiceHelper.GetService<ILibraryService>().GetLibraryResourceInfo(libraryResourceID.Value);
                            if (result?.Content != null)
                            {
                                var model = ToLibraryResourceInfo(result.Content);
                                model.Action = action;
                                model.LibraryResourceID = libraryResourceID;
                                model.UserID = _UserID;
                                await model.OnOpen();
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilds Items from the last loaded data, refilling the same collection after the first
        /// load.
        /// </summary>
        public void FilterList()
        {
            if (_BorrowedLibraryResourceInfoData != null)
            {
                var list = _BorrowedLibraryResourceInfoData.LibraryResourceInfoList?.Select(x => ToLibraryResourceInfo(x))?.ToList();
                if (list == null) list = new List<BorrowedLibraryResourceInfo>();

                if (Items == null)
                {
                    Items = new ObservableCollection<BorrowedLibraryResourceInfo>(list);
                }
                else
                {
                    Items.Clear();
                    foreach (var item in list)
                    {
                        Items.Add(item);
                    }
                }
            }
        }

        private BorrowedLibraryResourceInfo ToLibraryResourceInfo(BorrowedLibraryResourceInfoModel model)
        {
            var libraryResourceInfo = ToLibraryResourceInfo((LibraryResourceInfoExtendModel)model);
            libraryResourceInfo.UserFullName = model.UserFullName;
            return libraryResourceInfo;
        }

        /// <summary>
        /// Maps the shared resource fields to the display model, as on the user's own library page.
        /// </summary>
        private BorrowedLibraryResourceInfo ToLibraryResourceInfo(LibraryResourceInfoExtendModel model)
        {
            var coverStoragePreviewStorageURL = (model.Cover != null ? model.Cover.ToExtended() : new ExtendedFileStorageModel())?.FileStorageModel?.PreviewStorageURL ?? "";

            BorrowedLibraryResourceInfo libraryResourceInfo = new BorrowedLibraryResourceInfo
            {
                ID = model.ID,
                Name = model.Name,
                Author = model.Author,
                Description = model.Description,
                Edition = model.Edition,
                Year = model.Year != null ? model.Year.ToString() : string.Empty,
                Position = model.Position,
                PagesNumber = model.PagesNumber,
                ImageSource = coverStoragePreviewStorageURL,
                Status = model.Status,
                Category = model.LibraryCategory,
                LibraryResourceType = model.LibraryResourceType,

                Tags = model.LibraryTags != null ? model.LibraryTags : new List<string>(),
                ClassPupils = model.ClassPupils,
            };

            libraryResourceInfo.Init();

            return libraryResourceInfo;
        }
    }
}
