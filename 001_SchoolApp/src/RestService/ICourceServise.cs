/*
 * Delivers a parent's course list, and one course's chapters by ID, through callbacks.
 */
using SchoolApp.Shared.Models;
using System;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface ICourceServise
    {
        Task GetParentCourseList(Action<ParentCourseData> resultMethod);
        Task GetParentCourseChapterList(int courceID, Action<ParentCourseChapterData> resultMethod);
    }
}
