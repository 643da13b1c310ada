/*
 * View models for library items on three pages: the catalogue, the user's own items and the
 * borrowed list. The base class holds catalogue data, a tile size taken from screen width, status
 * and action, and a command that opens the resource info page for the item. Each subclass's Init
 * maps Status to one of three hex colors and sets the LibraryPageType. Init must run after Status
 * is set, because the constructor picks no color. MyLibraryResourceInfo.Init also dims some items
 * by lowering CustomOpacity.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Locks;
using SchoolApp.Base.Page;
using SchoolApp.Pages.Library;
using SchoolApp.Pages.Library.Views;
using SchoolApp.Shared.Extensions;
using SchoolApp.Shared.Models;
using SchoolApp.ViewModels.Library;

namespace SchoolApp.Models
{
    public class LibraryResourceInfoBase : Base.ViewModels.BaseEntityModel
    {
        /// <summary>
        /// Hex strings that the Init methods assign to Color by status; Color here is a string, not
        /// a MAUI Color.
        /// </summary>
        public const string AVAILABLE_COLOR = "#50C878";
        public const string BORROWED_COLOR = "#EE4B2B";
        public const string AWAITINGCONFIRMATION_COLOR = "#F28C28";

        /// <summary>
        /// Each item owns its own lock, and OnOpen runs its navigation through this lock's Execute.
        /// </summary>
        PreventMultipleOpenLock _PreventMultipleOpenLock;
        public LibraryResourceInfoBase()
        {
            _PreventMultipleOpenLock = new PreventMultipleOpenLock();
            // Tiles are a third of the screen width high and two thirds of that wide. For example,
            // a width of 390 gives 130 high and about 86.7 wide. If App.ScreenWidth is still 0
            // when the item is built, both sizes are 0.
            ItemHeight = App.ScreenWidth / 3;
            ItemWidth = ItemHeight / 1.5;
            OpenCommand = new Command(async () => await OnOpen());
            // Items start fully opaque; only MyLibraryResourceInfo.Init lowers this.
            CustomOpacity = 1;

            Action = LibraryResourceInfoAction.None;
        }

        /// <summary>
        /// Starts as an empty list, so it is not null unless replaced.
        /// </summary>
        public new List<ClassPupilListUserModel> ClassPupils { get; set; } = new List<ClassPupilListUserModel>();

        /// <summary>
        /// ID and LibraryResourceID are plain fields with no notification, and LibraryResourceID
        /// may be null.
        /// </summary>
        public int ID;
        public int? LibraryResourceID;

        public string UserID { get; set; }
        public LibraryResourceStatus Status { get; set; }

        /// <summary>
        /// The constructor starts every item at LibraryResourceInfoAction.None.
        /// </summary>
        public LibraryResourceInfoAction Action { get; set; }

        private double _ItemHeight;
        public double ItemHeight
        {
            get { return _ItemHeight; }
            set { SetField(ref _ItemHeight, value); }
        }

        private double _ItemWidth;
        public double ItemWidth
        {
            get { return _ItemWidth; }
            set { SetField(ref _ItemWidth, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        private string _Author;
        public string Author
        {
            get { return _Author; }
            set { SetField(ref _Author, value); }
        }

        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { SetField(ref _Description, value); }
        }

        private string _Edition;
        public string Edition
        {
            get { return _Edition; }
            set { SetField(ref _Edition, value); }
        }

        private string _Position;
        public string Position
        {
            get { return _Position; }
            set { SetField(ref _Position, value); }
        }

        private string _Year;
        public string Year
        {
            get { return _Year; }
            set { SetField(ref _Year, value); }
        }

        private int? _PagesNumber;
        public int? PagesNumber
        {
            get { return _PagesNumber; }
            set { SetField(ref _PagesNumber, value); }
        }

        private string _Category;
        public string Category
        {
            get { return _Category; }
            set { SetField(ref _Category, value); }
        }

        private string _LibraryResourceType;
        public string LibraryResourceType
        {
            get { return _LibraryResourceType; }
            set { SetField(ref _LibraryResourceType, value); }
        }

        private List<string> _Tags;
        public List<string> Tags
        {
            get { return _Tags; }
            set { SetField(ref _Tags, value); }
        }

        private string _ImageSource;
        public string ImageSource
        {
            get { return _ImageSource; }
            set { SetField(ref _ImageSource, value); }
        }

        private string _Color;
        public string Color
        {
            get { return _Color; }
            set { SetField(ref _Color, value); }
        }

        private string _InfoMessage;
        public string InfoMessage
        {
            get { return _InfoMessage; }
            set { SetField(ref _InfoMessage, value); }
        }

        private LibraryPageType _LibraryPageType;
        public LibraryPageType LibraryPageType
        {
            get { return _LibraryPageType; }
            set { SetField(ref _LibraryPageType, value); }
        }

        private double _CustomOpacity;
        public double CustomOpacity
        {
            get { return _CustomOpacity; }
            set { SetField(ref _CustomOpacity, value); }
        }

        private ICommand _OpenCommand;
        public ICommand OpenCommand
        {
            get { return _OpenCommand; }
            set { SetField(ref _OpenCommand, value); }
        }

        /// <summary>
        /// Passes this item as the navigation parameter to ResourceInfoPage with its
        /// ResourceInfoViewModel, wrapped in the item's lock.
        /// </summary>
        public async Task OnOpen()
        {
            await _PreventMultipleOpenLock.Execute(async () =>
            {
                await PageNavigation.NavigateAsync<ResourceInfoViewModel, ResourceInfoPage>(this);
            });
        }
    }

    public class LibraryResourceInfo : LibraryResourceInfoBase
    {
        /// <summary>
        /// Count is nullable; the three status counts are plain ints and read 0 until set.
        /// </summary>
        private int? _Count;
        public int? Count
        {
            get { return _Count; }
            set { SetField(ref _Count, value); }
        }

        private int _AvailableCount;
        public int AvailableCount
        {
            get { return _AvailableCount; }
            set { SetField(ref _AvailableCount, value); }
        }

        private int _BorrowedCount;
        public int BorrowedCount
        {
            get { return _BorrowedCount; }
            set { SetField(ref _BorrowedCount, value); }
        }

        private int _AwaitingConfirmationCount;
        public int AwaitingConfirmationCount
        {
            get { return _AwaitingConfirmationCount; }
            set { SetField(ref _AwaitingConfirmationCount, value); }
        }

        /// <summary>
        /// A plain field, so changes to the tag IDs raise no notification.
        /// </summary>
        public List<int> LibraryTagIDs;

        /// <summary>
        /// Available gives the green color; every other status, including awaiting confirmation,
        /// gives red. The page type is always Library.
        /// </summary>
        public void Init()
        {
            if (Status == LibraryResourceStatus.Available)
            {
                Color = AVAILABLE_COLOR;
            }
            else
            {
                Color = BORROWED_COLOR;
            }

            LibraryPageType = LibraryPageType.Library;
        }
    }

    public class MyLibraryResourceInfo : LibraryResourceInfoBase
    {
        /// <summary>
        /// A three-way mapping: Available is green, Borrowed is red, and any other status is
        /// orange.
        /// </summary>
        public void Init()
        {
            if (Status == LibraryResourceStatus.Available)
            {
                Color = AVAILABLE_COLOR;
            }
            else if(Status == LibraryResourceStatus.Borrowed)
            {
                Color = BORROWED_COLOR;
            }
            else
            {
                Color = AWAITINGCONFIRMATION_COLOR;
            }

            LibraryPageType = LibraryPageType.MyLibrary;

            // Available and awaiting-confirmation items are drawn at half opacity. Opacity is only
            // ever lowered here, so an item keeps 0.5 if Init runs again after its status becomes
            // Borrowed.
            if(Status == LibraryResourceStatus.Available || Status == LibraryResourceStatus.AwaitingConfirmation)
                CustomOpacity = .5;
        }
    }

    /// <summary>
    /// Adds the borrower's full name to the shared library item data.
    /// </summary>
    public class BorrowedLibraryResourceInfo : LibraryResourceInfoBase
    {
        private string _UserFullName;
        public string UserFullName
        {
            get { return _UserFullName; }
            set { SetField(ref _UserFullName, value); }
        }

        /// <summary>
        /// Awaiting confirmation gives orange; any other status, Available included, gives red. The
        /// page type is always BorrowLibrary.
        /// </summary>
        public void Init()
        {
            if (Status == LibraryResourceStatus.AwaitingConfirmation)
            {
                Color = AWAITINGCONFIRMATION_COLOR;
            }
            else
            {
                Color = BORROWED_COLOR;
            }

            LibraryPageType = LibraryPageType.BorrowLibrary;
        }
    }
}
