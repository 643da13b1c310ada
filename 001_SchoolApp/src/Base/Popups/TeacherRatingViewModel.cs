/*
 * Loads the teacher ratings for one lesson and rating type, lets the bound view edit criterion
 * values, and sends them back to the daybook service. OnAppearing fetches the data through a
 * service callback and copies it into editable model lists. OnSave builds its request from
 * TeacherRatings, so it depends on OnAppearing having filled that list first. Both methods show a
 * busy state while they run. A successful save closes the top popup, and a failed one shows an
 * alert.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Acr.UserDialogs;
using Microsoft.Maui.Controls;
using Mopups.Services;
using SchoolApp.Base.ViewModels;
using NativeMedia;
using SchoolApp.Shared.Helpers;
using SchoolApp.Base.Localization;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Base.Helpers;
using SchoolApp.Shared.Models;
using SchoolApp.Base.Popups;
using Microsoft.Maui.Platform;
using SchoolApp.Models;

namespace SchoolApp.Base.Popups;

public class TeacherRatingViewModel:PropertyChangedBase
{
    int _LessonID;
    RatingType _RatingType;
    List<Models.TeacherRating> _TeacherRatings;
    List<Models.TeacherRatingCriteria> _Criterias;
    public TeacherRatingViewModel(int lessonID, RatingType ratingType)
    {
        _LessonID=lessonID;
        _RatingType=ratingType;
    }

    /// <summary>
    /// Each read of this property creates a new Command that calls OnSave.
    /// </summary>
    public ICommand SaveCommand => new Command(OnSave);

    public async void OnAppearing()
    {
        // The using declaration keeps the busy state until the method ends, which is after the
        // awaited service call returns.
        using var busyHelper = new BusyViewModelHelper();
        await ServiceHelper.GetService<IPupilDaybookService>().GetTeacherRating(_LessonID, _RatingType,
            (teacherRatingData) =>
            {
                // A null result or a null teacher list goes to the else branch, which sets both
                // lists to empty. A teacher whose Criterias is null gets an empty list, so the
                // Select in OnSave has a list to read.
                if (teacherRatingData?.TeacherRatings != null)
                {
                    TeacherRatings = teacherRatingData.TeacherRatings.Select(x => new Models.TeacherRating()
                    {
                        TeacherID = x.TeacherID, TeacherFullName = x.TeacherFullName,
                        Criterias = x.Criterias?.Select(y => new Models.TeacherRatingCriteria()
                        {
                            CriteriaID = y.CriteriaID, CriteriaName = y.CriteriaName, Value = y.Value,
                        }).ToList() ?? new List<Models.TeacherRatingCriteria>()
                    }).ToList();
                }
                else
                {
                    TeacherRatings = new ();
                    Criterias = new();
                }
            });
    }

    private async void OnSave()
    {
        using (new BusyViewModelHelper())
        {
            var model = new TeacherRatingSaveData()
            {
                LessonID = _LessonID,
                RatingType = _RatingType,
                TeacherRatings = TeacherRatings.Select(x => new TeacherRatingSaveModel()
                {
                    TeacherID = x.TeacherID,
                    Criterias = x.Criterias.Select(y => new TeacherRatingCriteriaSaveModel()
                    {
                        CriteriaID = y.CriteriaID, Value = y.Value
                    }).ToList()
                }).ToList()
            };
            var response = await ServiceHelper.GetService<IPupilDaybookService>().SaveTeacherRating(model);

            // A null response and a Content that is false or null both count as a failed save.
            if (response?.Content != true)
                await UserDialogs.Instance.AlertAsync(ResourceStrings.FailedToSave, string.Empty, ResourceStrings.OK);
            else if (MopupService.Instance.PopupStack.Any())
                await MopupService.Instance.PopAsync();
        }
    }

    public string TeacherTranslation => LocalizationHelper.Teacher;

    public List<Models.TeacherRating> TeacherRatings
    {
        get => _TeacherRatings;
        set => SetField(ref _TeacherRatings, value);
    }

    public List<Models.TeacherRatingCriteria> Criterias
    {
        get => _Criterias;
        set => SetField(ref _Criterias, value);
    }

}
