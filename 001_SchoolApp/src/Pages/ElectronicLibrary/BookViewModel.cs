/*
 * Wraps one school book for the library view, sizing its tile from the screen width and
 * relabelling its attached files before binding. The show-file command passes a file's storage URL
 * to the REST client to open.
 */
using System.Windows.Input;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Pages.ElectronicLibrary;
public class BookViewModel : BasePageModel
{
    double _ItemHeight;
    public double ItemHeight
    {
        get => _ItemHeight;
        set
        {
            _ItemHeight = value;
            RaisePropertyChanged("ItemHeight");
        }
    }

    double _ItemWidth;
    public double ItemWidth
    {
        get => _ItemWidth;
        set
        {
            _ItemWidth = value;
            RaisePropertyChanged("ItemWidth");
        }
    }

    SchoolBook _SchoolBook;
    public SchoolBook SchoolBook
    {
        get => _SchoolBook;
        set
        {
            _SchoolBook = value;
            RaisePropertyChanged("SchoolBook");
        }
    }

    public BookViewModel(SchoolBook schoolBook)
    {
        SchoolBook = schoolBook;

        // Fits two tiles per row: a ScreenWidth of 400 gives 176 wide and 264 high.
        ItemWidth = (App.ScreenWidth / 2) - 24;
        ItemHeight = ItemWidth * 1.5;

        // Renames the book's own file models in place: a single file gets the localized Download
        // label, several get Part 1, Part 2 and so on.
        if (schoolBook.Files != null && schoolBook.Files.Any())
        {
            if (schoolBook.Files.Count == 1)
            {
                var file = schoolBook.Files.First();
                if (file.FileStorageModel != null)
                {
                    file.FileStorageModel.Name = ResourceStrings.Download;
                }
            }
            else
            {
                foreach (var file in schoolBook.Files)
                {
                    if (file.FileStorageModel != null)
                    {
                        // IndexOf returns the first match, so entries that compare equal share a
                        // number.
                        file.FileStorageModel.Name = $"{ResourceStrings.Part} {schoolBook.Files.IndexOf(file) + 1}";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each read of this property builds a new Command.
    /// </summary>
    public ICommand ShowFileCommand => new Command<FileStorageModel>(async (file) => await OnShowFile(file));

    async Task OnShowFile(FileStorageModel file)
    {
        await RestServiceClient.OpenFileAsync(file.StorageURL);
    }
}
