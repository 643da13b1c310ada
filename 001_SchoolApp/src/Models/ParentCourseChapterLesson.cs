/*
 * A lesson in a course chapter that shows its content in a web view popup when opened. The
 * constructor creates a per-instance lock and OpenCommand; OnOpen checks ShowLessonContent, then
 * inside the lock verifies the connection and, only on success, opens WebViewPopupPage with the
 * lesson's content URL and its file list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Locks;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.Course;
using SchoolApp.Base.Page;
using SchoolApp.Shared.Helpers;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Popups;
using SchoolApp.Resx;

namespace SchoolApp.Models
{
    public class ParentCourseChapterLesson : BaseEntityModel
    {
        readonly PreventMultipleOpenLock _PreventMultipleOpenLock;
        public ParentCourseChapterLesson()
        {
            _PreventMultipleOpenLock = new PreventMultipleOpenLock();
            OpenCommand = new Command(async () => await OnOpen());
        }

        public int ID { get; set; }

        public FileStorageModel Content { get; set; }

        public List<FileStorageModel> Files { get; set; }


        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }

        private bool _ShowLessonContent;
        public bool ShowLessonContent
        {
            get => _ShowLessonContent;
            set => SetField(ref _ShowLessonContent, value);
        }

        private ICommand _OpenCommand;
        public ICommand OpenCommand
        {
            get => _OpenCommand;
            set => SetField(ref _OpenCommand, value);
        }

        public async Task OnOpen()
        {
            // When ShowLessonContent is false the call returns without doing anything; the flag is
            // read before the lock is entered.
            if (ShowLessonContent)
            {
                await _PreventMultipleOpenLock.Execute(async () =>
                {
                    if (RestServiceClient.VerifyConnection(ConnectionMissingAction.ConnectionMessage, true, "OnShowCource"))
                    {
                        // With no Content the popup still opens but gets a null URL; otherwise
                        // StorageURL is turned into a full address by GetSiteURL.
                        string url = Content != null ? RestServiceClient.GetSiteURL(Content.StorageURL) : null;
                        // The popup always shows files, and the same Files reference held by this
                        // lesson is handed to the view model.
                        await PopupPageNavigation.NavigateAsync(new WebViewPopupPage(new WebViewViewModel { HeaderText = ResourceStrings.Lesson, ShowFiles = true, WebPageURL = url, Files = Files }));
                    }
                });
            }
        }
    }
}
