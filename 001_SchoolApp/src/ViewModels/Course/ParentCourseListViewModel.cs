/*
 * Loads the parent course list from the course service while a busy indicator is shown, and keeps
 * a bindable collection of courses in step with it. OnAppearing requests the data, and its
 * callback stores any non-null result and calls FilterList. FilterList copies the ID, Name and
 * Description of each course into a new ParentCourse. The collection is created on the first fill
 * and is cleared and refilled in place after that.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using System.Collections.ObjectModel;

namespace SchoolApp.ViewModels.Course
{
    public class ParentCourseListViewModel : BasePageModel
    {
        ObservableCollection<ParentCourse> _Items;
        public ParentCourseData _ParentCourseData;
        public ObservableCollection<ParentCourse> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public async Task OnAppearing()
        {
            using (new BusyHelper(this, ResourceStrings.View_Loading))
            {
                // A null result from the service keeps the earlier data and list unchanged.
                await ServiceHelper.GetService<ICourceServise>().GetParentCourseList((parentCourseData) =>
                {
                    if (parentCourseData != null)
                    {
                        _ParentCourseData = parentCourseData;
                        FilterList();
                    }
                });
            }
        }

        public void FilterList()
        {
            if (_ParentCourseData != null)
            {
                // If ParentCourses is null, the result is an empty list, so the list on screen is
                // emptied rather than left stale.
                var dataItems = _ParentCourseData?.ParentCourses?.Select(x => new ParentCourse()
                {
                    ID = x.ID,
                    Name = x.Name,
                    Description = x.Description,

                })?.ToList() ?? new List<ParentCourse>();

                // Once Items exists it is refilled in place, so a view bound to it keeps the same
                // collection instance.
                if (Items == null)
                {
                    Items = new ObservableCollection<ParentCourse>(dataItems);
                }
                else
                {
                    Items.Clear();
                    foreach (var item in dataItems)
                    {
                        Items.Add(item);
                    }
                }
            }
        }
    }
}
