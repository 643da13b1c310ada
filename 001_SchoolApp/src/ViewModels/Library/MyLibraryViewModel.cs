/*
 * Shows the user's borrowed library resources. When the page was created with a resource ID and an
 * action, it also opens that resource right after loading. OnAppearing asks the library service
 * for the list through a callback, stores the data and rebuilds Items from it with FilterList.
 * Each list entry is built in two steps: shared fields are copied first, then a status line is
 * added. The pending resource is fetched once and opened through its OnOpen, with the
 * constructor's action and user ID attached.
 */
using System.Collections.ObjectModel;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using SchoolApp.RestService;
using System.Linq;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Localization;
using SchoolApp.Base.Popups;
using SchoolApp.Pages.Library;
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace SchoolApp.ViewModels.Library
{
    public class MyLibraryViewModel : SchoolApp.Base.ViewModels.BasePageModel
    {
        /// <summary>
        /// Pending resource to open after the list loads. It is cleared once taken, so it is used
        /// only once.
        /// </summary>
        private int? _LibraryResourceID;
        private string _UserID;
        private LibraryResourceInfoAction _Action;
        private MyLibraryResourceInfoData _MyLibraryResourceInfoData;
        private ObservableCollection<MyLibraryResourceInfo> _Items;
        private bool _IsSearchVisible;

        public ObservableCollection<MyLibraryResourceInfo> Items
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

        public MyLibraryViewModel(
            int? libraryResourceID = null,
            string userID = null,
            LibraryResourceInfoAction action = LibraryResourceInfoAction.None)
        {
            _LibraryResourceID = libraryResourceID;
            _UserID = userID;
            _Action = action;
            // Search starts hidden.
            IsSearchVisible = false;
        }

        public async Task OnAppearing()
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                // The whole callback, including the resource lookup, runs under the busy indicator
                // started here. A null result passed to the callback is ignored.
                await ServiceHelper.GetService<ILibraryService>().GetMyLibrary(async myLibraryResourceInfoData =>
                {
                    if (myLibraryResourceInfoData != null)
                    {
                        _MyLibraryResourceInfoData = myLibraryResourceInfoData;
                        FilterList();

                        if (_LibraryResourceID.HasValue)
                        {
                            // The pending ID and action are taken and cleared before the lookup,
                            // even when it returns no content: the callback runs again with the
                            // server's list while this one waits, and returning to this page does
                            // not reopen the resource.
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
        /// Rebuilds Items from every entry of the last stored data. It does nothing before data has
        /// been stored, and a missing inner list clears Items.
        /// </summary>
        public void FilterList()
        {
            if (_MyLibraryResourceInfoData != null)
            {
                var list = _MyLibraryResourceInfoData.LibraryResourceInfoList?.Select(x => ToLibraryResourceInfo(x))?.ToList();
                if (list == null) list = new List<MyLibraryResourceInfo>();

                if (Items == null)
                {
                    Items = new ObservableCollection<MyLibraryResourceInfo>(list);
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

        /// <summary>
        /// Adds a status line by status. Taken shows the return date, and Awaiting shows the
        /// awaiting-confirmation text. Any other status with a return date shows the take and
        /// return dates. Without a return date, Taken and the other statuses get no message. Dates
        /// use a two-digit day and month and a four-digit year, joined by dots.
        /// </summary>
        private MyLibraryResourceInfo ToLibraryResourceInfo(MyLibraryResourceInfoModel model)
        {
            // The cast selects the overload below for the shared fields instead of calling this
            // method again.
            var libraryResourceInfo = ToLibraryResourceInfo((LibraryResourceInfoExtendModel)model);

            if (libraryResourceInfo.Status == LibraryResourceStatus.Taken)
            {
                if (model.ReturnDate.HasValue)
                {
                    libraryResourceInfo.InfoMessage = ResourceStrings.ReturnTime + " - " + model.ReturnDate.Value.ToString("dd.MM.yyyy");
                }
            }
            else if (libraryResourceInfo.Status == LibraryResourceStatus.Awaiting)
            {
                libraryResourceInfo.InfoMessage = ResourceStrings.AwaitingConfirmation;
            }
            else
            {
                if (model.ReturnDate.HasValue)
                {
                    libraryResourceInfo.InfoMessage = $"{ResourceStrings.Period}: {model.TakeDate.ToString("dd.MM.yyyy")} - {model.ReturnDate.Value.ToString("dd.MM.yyyy")}";
                }
            }

            return libraryResourceInfo;
        }

        private MyLibraryResourceInfo ToLibraryResourceInfo(LibraryResourceInfoExtendModel model)
        {
            // A missing cover goes through an empty ExtendedFileStorageModel, and any missing
            // storage model or URL ends as an empty image source.
            var coverStoragePreviewStorageURL = (model.Cover != null ? model.Cover.ToExtended() : new ExtendedFileStorageModel())?.FileStorageModel?.PreviewStorageURL ?? "";

            // A null year becomes an empty string and null tags become an empty list, so the item
            // never holds null for these two.
            MyLibraryResourceInfo libraryResourceInfo = new MyLibraryResourceInfo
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

            // Init runs after every field above is set.
            libraryResourceInfo.Init();

            return libraryResourceInfo;
        }
    }
}
