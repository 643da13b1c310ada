/*
 * Shows one library resource. When a resource ID and an action come with it, the page also shows a
 * button that takes, returns or confirms the resource through the library service. Init takes the
 * resource from initData, sizes items from the screen width and sets the button text. For a take
 * with class pupils, it builds a class and pupil picker whose choice becomes the UserID sent with
 * the request. OnAction calls the service matching the action, then navigates on success or shows
 * the server's error message in a popup.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Page;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Library;
using System.Linq;
using SchoolApp.Models.PickerModels;
using SchoolApp.Base.Localization;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using SchoolApp.Base.Popups;
using SchoolApp.Resx;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.RestService;
using SchoolApp.Shared.Models;
using Button = Microsoft.Maui.Controls.Button;

namespace SchoolApp.ViewModels.Library
{
    public class ResourceInfoViewModel : BasePageModel
    {
        private double _ItemHeight;
        private double _ItemWidth;
        /// <summary>
        /// Resource shown on the page; it is never null after Init.
        /// </summary>
        private LibraryResourceInfoBase _LibraryResourceInfo;
        private bool _ShowButton;
        private string _ButtonText;

        public double ItemHeight
        {
            get => _ItemHeight;
            set
            {
                _ItemHeight = value;
                RaisePropertyChanged(nameof(ItemHeight));
            }
        }

        public double ItemWidth
        {
            get => _ItemWidth;
            set
            {
                _ItemWidth = value;
                RaisePropertyChanged(nameof(ItemWidth));
            }
        }

        public LibraryResourceInfoBase LibraryResourceInfo
        {
            get => _LibraryResourceInfo;
            set
            {
                _LibraryResourceInfo = value;
                RaisePropertyChanged(nameof(LibraryResourceInfo));
            }
        }

        public bool ShowButton
        {
            get => _ShowButton;

            set
            {
                _ShowButton = value;
                RaisePropertyChanged(nameof(ShowButton));
            }
        }

        public string ButtonText
        {
            get => _ButtonText;

            set
            {
                _ButtonText = value;
                RaisePropertyChanged(nameof(ButtonText));
            }
        }

        /// <summary>
        /// Each read builds a new Command around OnAction.
        /// </summary>
        public ICommand ActionCommand => new Command(async () =>
        {
            await OnAction();
        });

        public override void Init(object initData)
        {
            base.Init(initData);

            // Any initData that is not a LibraryResourceInfoBase, null included, yields an empty
            // resource, and then no button is shown.
            LibraryResourceInfo = initData as LibraryResourceInfoBase;
            if (LibraryResourceInfo == null) LibraryResourceInfo = new LibraryResourceInfoBase();

            // Fits two items per screen row. With a 400-unit screen, width is 200 - 24 = 176 and
            // height is 176 × 1.5 = 264.
            ItemWidth = (App.ScreenWidth / 2) - 24;
            ItemHeight = ItemWidth * 1.5;

            // The button needs both an ID and an action. Actions other than take and return fall
            // to the confirm text.
            if (LibraryResourceInfo.LibraryResourceID.HasValue && LibraryResourceInfo.Action != LibraryResourceInfoAction.None)
            {
                ShowButton = true;

                if (LibraryResourceInfo.Action == LibraryResourceInfoAction.LibraryResourceTake)
                {
                    ButtonText = ResourceStrings.Borrow;
                }
                else if (LibraryResourceInfo.Action == LibraryResourceInfoAction.LibraryResourceReturn)
                {
                    ButtonText = ResourceStrings.Return;
                }
                else
                {
                    ButtonText = ResourceStrings.Confirm;
                }
            }

            InitFilter();
        }

        private void InitFilter()
        {
            // Without class pupils, the page keeps no picker and uses the UserID that came with
            // initData.
            if (LibraryResourceInfo.ClassPupils != null && LibraryResourceInfo.ClassPupils.Any())
            {
                if (LibraryResourceInfo.Action == LibraryResourceInfoAction.LibraryResourceTake)
                {
                    FilterModel = new GroupFilterPickerModel();
                    var groups = new List<GroupModel>();
                    var items = new List<GroupItemModel>();

                    // Each class becomes a group, and each of its pupils becomes an item tied to
                    // it by ClassID. The pupil's UserID goes into ExternalID, which is what the
                    // request sends.
                    foreach (var item in LibraryResourceInfo.ClassPupils)
                    {
                        groups.Add(new GroupModel
                        {
                            GroupID = item.ClassID,
                            GroupName = item.Name
                        });

                        foreach (var itemList in item.PupilList)
                        {
                            items.Add(new GroupItemModel
                            {
                                GroupID = item.ClassID,
                                ItemID = itemList.ID,
                                ItemName = itemList.FullName,
                                ExternalID = itemList.UserID
                            });
                        }
                    }

                    // The first pupil of the first class is preselected and its UserID stored, so
                    // a take without touching the picker goes to that pupil. With no pupils at
                    // all, UserID becomes null.
                    GroupItemModel itemModel = items.FirstOrDefault();
                    LibraryResourceInfo.UserID = itemModel?.ExternalID;

                    ((GroupFilterPickerModel)FilterModel).Init(groups, items, itemModel, LocalizationHelper.Class,
                        LocalizationHelper.Pupils, LocalizationHelper.Classes + "/" + LocalizationHelper.Pupils,
                        applyPupil);
                }
                else if (LibraryResourceInfo.Action == LibraryResourceInfoAction.LibraryResourceReturn)
                {
                    // A return with class pupils replaces the button text with the return and
                    // confirm texts joined by " & ".
                    ButtonText = ResourceStrings.Return + " & " + ResourceStrings.Confirm;
                }
            }
        }

        /// <summary>
        /// Picker callback: stores the chosen pupil's ExternalID, or null when nothing is chosen.
        /// </summary>
        private async void applyPupil(GroupItemModel item)
        {
            LibraryResourceInfo.UserID = item?.ExternalID;
        }

        private async Task OnAction()
        {
            try
            {
                ExchangeResult<ResultModel> result;
                // The action picks the call, and anything other than take or return confirms.
                // LibraryResourceID.Value throws when the ID is missing, and the catch below
                // receives that exception.
                if (LibraryResourceInfo.Action == LibraryResourceInfoAction.LibraryResourceTake)
                {
                    result = await ServiceHelper.GetService<ILibraryService>().TakeLibraryResource(LibraryResourceInfo.LibraryResourceID.Value, LibraryResourceInfo.UserID);
                }
                else if (LibraryResourceInfo.Action == LibraryResourceInfoAction.LibraryResourceReturn)
                {
                    result = await ServiceHelper.GetService<ILibraryService>().ReturnLibraryResource(LibraryResourceInfo.LibraryResourceID.Value, LibraryResourceInfo.UserID);
                }
                else
                {
                    result = await ServiceHelper.GetService<ILibraryService>().ConfirmLibraryResource(LibraryResourceInfo.LibraryResourceID.Value);
                }

                // A response without content does nothing, and the page stays.
                if (result.Content != null)
                {
                    if (result.Content.Successful)
                    {
                        // A successful take for a pupil resets navigation to the root page and
                        // opens the borrowed list. Every other success goes back one page.
                        if (!string.IsNullOrEmpty(LibraryResourceInfo.UserID) && LibraryResourceInfo.Action == LibraryResourceInfoAction.LibraryResourceTake)
                        {
                            if (global::Microsoft.Maui.Controls.Application.Current.MainPage is NavigationPage navigationPage)
                            {
                                if (navigationPage.Navigation.NavigationStack.Count > 1)
                                {
                                    var navigationPages = navigationPage.Navigation.NavigationStack.ToArray();
                                    // Removes pages from the top down to index 1, keeping the root
                                    // at index 0, before BorrowedLibraryPage is pushed.
                                    for (int i = navigationPages.Length - 1; i > 0; i--)
                                    {
                                        navigationPage.Navigation.RemovePage(navigationPages[i]);
                                    }
                                }
                            }

                            await PageNavigation.NavigateAsync(new BorrowedLibraryPage());
                        }
                        else
                        {
                            await PageNavigation.BackAsync();
                        }
                    }
                    else
                    {
                        // A failure without a message shows nothing.
                        if (!string.IsNullOrEmpty(result.Content.ErrorMessage))
                        {
                            await PopupPageNavigation.NavigateAsync<InformationPopupPage>(new InformationPopupPage(
                                new InformationViewModel(ResourceStrings.Error, result.Content.ErrorMessage, true)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service calls or navigation are only sent to Sentry; the
                // user sees nothing.
                Sentry.SentrySdk.CaptureException(ex);
            }
        }
    }
}
