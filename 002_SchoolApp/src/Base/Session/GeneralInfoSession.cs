/*
 * Holds school-wide counts of classes, rooms, disciplines, pupils, teachers, parents, users,
 * workshops and meals. RefreshNumbers copies all nine from the general service's response; the
 * counts start at zero until then.
 */
using System;
using System.Threading.Tasks;

using FreshMvvm;
using static FreshMvvm.FreshIOC;

using SchoolApp.RestService;

namespace SchoolApp.Base.Session
{
    public class GeneralInfoSession
    {
        public int NumberOfClasses { get; set; }
        public int NumberOfClassRooms { get; set; }
        public int NumberOfDisciplines { get; set; }
        public int NumberOfPupil { get; set; }
        public int NumberOfTeachers { get; set; }
        public int NumberOfParents { get; set; }
        public int NumberOfUsers { get; set; }
        public int NumberOfWorkshop { get; set; }
        public int NumberOfMeals { get; set; }

        public async Task RefreshNumbers()
        {
            var result = await Container.Resolve<IGeneralService>().GetGeneralInfo();

            // A null response or content keeps the counts from the last successful refresh, so
            // they may be stale rather than reset.
            if(result?.Content!=null)
            {
                NumberOfClasses = result.Content.NumberOfClasses;
                NumberOfClassRooms = result.Content.NumberOfClassRooms;
                NumberOfDisciplines = result.Content.NumberOfDisciplines;
                NumberOfPupil = result.Content.NumberOfPupil;
                NumberOfTeachers = result.Content.NumberOfTeachers;
                NumberOfParents = result.Content.NumberOfParents;
                NumberOfUsers = result.Content.NumberOfUsers;
                NumberOfWorkshop = result.Content.NumberOfWorkshop;
                NumberOfMeals = result.Content.NumberOfMeals;
            }
        }
    }
}
