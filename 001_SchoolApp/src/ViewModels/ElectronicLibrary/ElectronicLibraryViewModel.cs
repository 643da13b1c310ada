/*
 * Loads the electronic library's book data once through IElectronicLibraryService and shows a
 * filtered copy of its books in Items. Two filter values, a discipline ID and a grade ID, are
 * stored as fields and applied by FilterList. The filter popup built in OnFilterOpen offers
 * choices from the cached data, and each choice calls back into ApplySelectedDiscipline or
 * ApplySelectedGrade, which store the ID and refilter. Tapping a book opens it in a separate
 * popup.
 */
#nullable disable
using SchoolApp.Base.Helpers;
using System.Windows.Input;
using SchoolApp.Resx;
using SchoolApp.RestService;
using System.Collections.ObjectModel;
using SchoolApp.Shared.Models;
using SchoolApp.Models.PickerModels;
using SchoolApp.Base.Popups;
using System.Linq;
using SchoolApp.Base.Page;
using SchoolApp.Pages.ElectronicLibrary;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.ViewModels.Popups;
using FilterType = SchoolApp.Synchronization.FilterType;
using FilterModel = SchoolApp.ViewModels.Popups.FilterModel;
using SchoolBook = SchoolApp.Models.SchoolBook;

namespace SchoolApp.ViewModels.ElectronicLibrary
{
    public class ElectronicLibraryViewModel : BasePageModel
    {
        #region -- Private fields --

        /// <summary>
        /// Discipline filter: -1 keeps every book, 0 keeps only books with no discipline IDs, and
        /// any other value keeps books whose DisciplineIDs contain it.
        /// </summary>
        private int _DisciplineID;
        /// <summary>
        /// Grade filter, with the same -1 and 0 meanings as _DisciplineID but applied to GradeIDs.
        /// </summary>
        private int _GradeID;
        /// <summary>
        /// Last data returned by the service; filtering and the popup choices both read from it.
        /// </summary>
        private SchoolBookData _SchoolBookData;

        #endregion

        #region -- Public properties --

        private ObservableCollection<SchoolBook> _Items;

        public ObservableCollection<SchoolBook> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        private SchoolBook _SelectedItem;

        public SchoolBook SelectedItem
        {
            get => _SelectedItem;
            set
            {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));

                // Setting the property back to null runs this setter once more with null, which
                // stops the recursion and leaves nothing selected after each tap.
                if (SelectedItem != null)
                    SelectedItem = null;
            }
        }

        #endregion

        #region -- Commands --

        /// <summary>
        /// A new Command is built on every read of this property; its parameter is the tapped book.
        /// </summary>
        public ICommand OpenCommand => new Microsoft.Maui.Controls.Command<SchoolBook>(async (schoolBook) => await OnOpen(schoolBook));

        #endregion

        public override async void Init(object initData)
        {
            base.Init(initData);

            // The single top menu entry opens the filter popup.
            TopMenuCommands = new List<TopMenuCommand>
            {
                new TopMenuCommand(Convert.ToChar(0xF0B0).ToString(), new Microsoft.Maui.Controls.Command(async () => await OnFilterOpen()))
            };

            // initial: true means a null result leaves Items untouched on first load.
            await FetchAndFilterList(initial: true);
        }

        #region -- Private helpers --

        private async Task FetchAndFilterList(bool initial)
        {
            // Result handling happens in the callback passed to the service, not after the await.
            await ServiceHelper.GetService<IElectronicLibraryService>().GetSchoolBookList((schoolBookData) =>
            {
                if (schoolBookData != null)
                {
                    // New data resets both filters to -1, so a refetch always starts unfiltered.
                    _DisciplineID = -1;
                    _GradeID = -1;
                    _SchoolBookData = schoolBookData;
                    FilterList();
                }
                else if (!initial)
                    Items?.Clear();
            });
        }

        public void FilterList()
        {
            if (_SchoolBookData == null)
                return;

            // A book passes only if both the discipline and grade conditions hold. For example,
            // with _DisciplineID 0 and _GradeID 3, a book with no discipline IDs and GradeIDs [3,
            // 4] is kept. Each kept book is copied into a new SchoolBook with Year turned into
            // text (empty when null) and cover and files converted with ToExtended.
            List<SchoolBook> schoolBookList = _SchoolBookData.SchoolBookList?
                .Where(x => (_DisciplineID == -1 || x.DisciplineIDs.Contains(_DisciplineID) || (_DisciplineID == 0 && !x.DisciplineIDs.Any())) && (_GradeID == -1 || x.GradeIDs.Contains(_GradeID) || (_GradeID == 0 && !x.GradeIDs.Any())))
                .Select(
                    x => new SchoolBook
                    {
                        ID = x.ID,
                        Name = x.Name,
                        Author = x.Author,
                        Description = x.Description,
                        Edition = x.Edition,
                        Year = x.Year == null ? string.Empty : x.Year.Value.ToString(),
                        PagesNumber = x.PagesNumber,
                        Cover = x.Cover == null ? new ExtendedFileStorageModel() : x.Cover.ToExtended(),
                        Files = x.Files == null ? new ObservableCollection<ExtendedFileStorageModel>() : new ObservableCollection<ExtendedFileStorageModel>(x.Files.Select(y => y.ToExtended())),
                        DisciplineIDs = x.DisciplineIDs,
                        GradeIDs = x.GradeIDs,
                    })
                .ToList() ?? new List<SchoolBook>();

            // The first call creates the collection; later calls refill the same instance so
            // bindings to Items keep working. If SchoolBookList is null, schoolBookList is empty
            // and the list is cleared.
            if (Items == null)
                Items = new ObservableCollection<SchoolBook>(schoolBookList);
            else
            {
                Items.Clear();

                foreach (SchoolBook schoolBook in schoolBookList)
                    Items.Add(schoolBook);
            }
        }

        /// <summary>
        /// Called by the filter popup with the chosen item; its ItemID becomes the discipline
        /// filter. The grade filter is left unchanged.
        /// </summary>
        private Task ApplySelectedDiscipline(ItemModel selectedItem)
        {
            _DisciplineID = selectedItem.ItemID;
            FilterList();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Same as ApplySelectedDiscipline but for the grade filter.
        /// </summary>
        private Task ApplySelectedGrade(ItemModel selectedItem)
        {
            _GradeID = selectedItem.ItemID;
            FilterList();

            return Task.CompletedTask;
        }

        private async Task OnOpen(SchoolBook schoolBook) => await PopupPageNavigation.NavigateAsync<BookPopupPage>(new BookPopupPage(new BookViewModel(schoolBook)));

        /// <summary>
        /// Does nothing until data has been fetched at least once.
        /// </summary>
        private async Task OnFilterOpen()
        {
            if (_SchoolBookData != null)
            {
                List<FilterModel> filterContainer = new List<FilterModel>();

                // Disciplines are sorted by name; the grades below keep the order they have in the
                // data.
                List<ItemModel> disciplines = _SchoolBookData.DisciplineList?.OrderBy(x => x.Name).Select(x => new ItemModel { ItemID = x.ID, ItemName = x.Name, FilterType = FilterType.None }).ToList();
                if (disciplines == null)
                    disciplines = new List<ItemModel>();

                // The All entry uses ItemID -1, the value FilterList treats as no filter.
                disciplines.Insert(0, new ItemModel { ItemID = -1, ItemName = ResourceStrings.All, FilterType = FilterType.None });

                // The Without discipline entry (ItemID 0) is offered only when at least one book
                // has no discipline IDs.
                if (_SchoolBookData.SchoolBookList.Any(x => !x.DisciplineIDs.Any()))
                    disciplines.Add(new ItemModel { ItemID = 0, ItemName = ResourceStrings.WithoutDiscipline, FilterType = FilterType.None });

                if (disciplines.Any())
                    filterContainer.Add
                    (
                        new FilterModel
                        {
                            FilterName = ResourceStrings.Disciplines,
                            PrefixSelectedName = ResourceStrings.Discipline,
                            ItemsHeader = ResourceStrings.Disciplines,
                            Items = disciplines,
                            SelectedItem = disciplines.FirstOrDefault(x => x.ItemID == _DisciplineID),
                            SelectAction = ApplySelectedDiscipline,
                        }
                    );

                // Grade choices mirror the discipline choices: All at -1 first, then the data's
                // grades, then Without grade at 0 only when some book has no grade IDs.
                List<ItemModel> grades = _SchoolBookData.GradeList?.Select(x => new ItemModel { ItemID = x.ID, ItemName = x.Name, FilterType = FilterType.None }).ToList();
                if (grades == null)
                    grades = new List<ItemModel>();

                grades.Insert(0, new ItemModel { ItemID = -1, ItemName = ResourceStrings.All, FilterType = FilterType.None });

                if (_SchoolBookData.SchoolBookList.Any(x => !x.GradeIDs.Any()))
                    grades.Add(new ItemModel { ItemID = 0, ItemName = ResourceStrings.WithoutGrade, FilterType = FilterType.None });

                if (grades.Any())
                    filterContainer.Add
                    (
                        new FilterModel
                        {
                            FilterName = ResourceStrings.Grades,
                            PrefixSelectedName = ResourceStrings.Grade,
                            ItemsHeader = ResourceStrings.Grades,
                            Items = grades,
                            SelectedItem = grades.FirstOrDefault(x => x.ItemID == _GradeID),
                            SelectAction = ApplySelectedGrade,
                        }
                    );

                // Both filter groups go to a single popup; a selection there is applied through
                // the SelectAction callbacks.
                await PopupPageNavigation.NavigateAsync<FilterPopupPage>(new FilterPopupPage(new FilterViewModel(ResourceStrings.Filter, filterContainer)));
            }
        }

        #endregion
    }
}
