/*
 * Loads a course's chapters for the parent view and exposes them as a bindable list of chapters
 * with lessons. OnAppearing fetches the data through the course service callback and keeps the raw
 * result in _ParentCourseChapterData. FilterList then projects that result into display models.
 * FilterList does nothing until a fetch has delivered non-null data.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using System.Collections.ObjectModel;

namespace SchoolApp.ViewModels.Course;

public class ParentCourseViewModel : BasePageModel
{
    public int _CourseID;
    private ObservableCollection<ParentCourseChapter> _Items;
    private string _Name;
    public ParentCourseChapterData _ParentCourseChapterData;

    public ParentCourseViewModel(int courseID, string courseName)
    {
        _CourseID = courseID;
        Name = courseName;
    }

    public ObservableCollection<ParentCourseChapter> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged("Items");
        }
    }

    public string Name
    {
        get { return _Name; }
        set
        {
            _Name = value;
            RaisePropertyChanged("Name");
        }
    }

    public async Task OnAppearing()
    {
        // The busy indicator stays up until the awaited service call returns and is removed when
        // the using block disposes the helper.
        using (new BusyHelper(this, ResourceStrings.View_Loading))
        {
            await ServiceHelper.GetService<RestService.ICourceServise>().GetParentCourseChapterList(_CourseID, (courseData) =>
            {
                // A null result leaves both the stored data and the current Items as they were.
                if (courseData != null)
                {
                    _ParentCourseChapterData = courseData;
                    FilterList();
                }
            });
        }
    }

    public void FilterList()
    {
        if (_ParentCourseChapterData != null)
        {
            // Each lesson copies its chapter's ShowLessonContent flag. Null Chapters or Lessons
            // become empty lists, so Items and every chapter's Lessons are never null after this
            // runs.
            var courses = _ParentCourseChapterData?.Chapters?.Select(x => new ParentCourseChapter
            {
                ID = x.ID,
                Name = x.Name,
                Lessons = x.Lessons?.Select(y => new ParentCourseChapterLesson
                {
                    ID = y.ID,
                    Name = y.Name,
                    Content = y.Content,
                    Files = y.Files,
                    ShowLessonContent = x.ShowLessonContent
                })?.ToList() ?? new List<ParentCourseChapterLesson>()
            })?.ToList() ?? new List<ParentCourseChapter>();

            // Later refreshes clear and refill the same collection instead of replacing it, so
            // views bound to Items see item changes.
            if (Items == null)
            {
                Items = new ObservableCollection<ParentCourseChapter>(courses);
            }
            else
            {
                Items.Clear();
                foreach (var course in courses)
                    Items.Add(course);
            }
        }
    }
}
