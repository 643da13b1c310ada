/*
 * Diary calls: the discipline list, pupil progress and marks come through callbacks; lesson mark
 * lists are awaited directly; saving changed marks for a lesson type returns a bool
 * ExchangeResult.
 */
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface IDiaryService
    {
        Task GetDisciplineDiaryList(Action<DiaryData> resultMethod);
        /// <summary>
        /// Class and class group lessons are bounded by a start and end date, while class course
        /// lessons use a school period ID instead.
        /// </summary>
        Task<DiaryLessonMarkData> GetDisciplineDiaryClassLessonList(int disciplineID, int id, DateTime startDate, DateTime endDate);
        Task<DiaryLessonMarkData> GetDisciplineDiaryClassGroupLessonList(int disciplineID, int id, DateTime startDate, DateTime endDate);
        Task<DiaryLessonMarkData> GetDisciplineDiaryClassCourseLessonList(int disciplineID, int id, int schoolPeriodID);
        Task GetPupilProgress(int pupilID, Action<PupilProgressData> resultMethod);
        Task GetPupilMarkList(int pupilID, Action<PupilMarkData> resultMethod);
        Task<Base.RestService.ExchangeResult<bool>> SaveClassDiaryList(LessonType lessonType, List<DiaryLessonPupilMarkSaveModel> changedMarkList);
    }
}
