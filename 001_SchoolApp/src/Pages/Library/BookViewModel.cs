/*
 * Prepares one SchoolBook for display: it stores the book, sizes its tiles from the screen width,
 * and relabels the book's files so the UI shows either a single download label or numbered parts.
 * Each file's command hands that file's storage URL to the REST client to open it. The property
 * setters raise change notifications so bound views refresh.
 */
using SchoolApp.Base;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SchoolApp.Pages.Library
{
    public class BookViewModel : BasePageModel
    {
        #region Fields
        double _ItemHeight;
        double _ItemWidth;
        SchoolBook _SchoolBook;
        #endregion

        #region Constructors
        public BookViewModel(SchoolBook schoolBook)
        {
            SchoolBook = schoolBook;

            // Half the screen width minus 24, with height at 1.5 times width; for example a
            // 400-wide screen gives tiles 176 wide and 264 high.
            ItemWidth = App.ScreenWidth / 2 - 24;
            ItemHeight = ItemWidth * 1.5;

            if (schoolBook.Files != null && schoolBook.Files.Any())
            {
                // A lone file is labelled with the download text; two or more are labelled by list
                // position starting at 1, giving "Part 1", "Part 2", and so on.
                if (schoolBook.Files.Count == 1)
                {
                    var first = schoolBook.Files.First();
                    if (first.FileStorageModel != null) first.FileStorageModel.Name = ResourceStrings.Download;
                }
                else
                {
                    foreach (var file in schoolBook.Files)
                    {
                        if (file.FileStorageModel != null) file.FileStorageModel.Name = $"{ResourceStrings.Part} {schoolBook.Files.IndexOf(file) + 1}";
                    }
                }
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// Each read of this property builds a new Command, which passes the bound FileStorageModel
        /// to OnShowFile.
        /// </summary>
        public ICommand ShowFileCommand => new Command<FileStorageModel>(async (file) => await OnShowFile(file));
        #endregion

        #region Properties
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
        public SchoolBook SchoolBook
        {
            get => _SchoolBook;
            set
            {
                _SchoolBook = value;
                RaisePropertyChanged(nameof(SchoolBook));
            }
        }
        #endregion

        #region Methods
        async Task OnShowFile(FileStorageModel file)
        {
            // Open file
            await RestServiceClient.OpenFileAsync(file.StorageURL);
        }
        #endregion
    }
}
