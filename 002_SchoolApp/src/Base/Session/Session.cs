using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using FreshMvvm;
using static FreshMvvm.FreshIOC;

using SchoolApp.RestService;
using SchoolApp.Models;
using SchoolApp.Shared.Models;
using SchoolApp.Base.Exceptions;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.RestService;

namespace SchoolApp.Base.Session
{
    public class Session:ISession
    {
        /// <summary>
        /// Starts with fresh sub-sessions so none of them is null before Initialize runs.
        /// </summary>
        public Session()
        {
            this.Clear();
        }

        public bool IsExternalToolOpened { get; set; }

        public AccountSession Account { get; set; }

        public SchoolSession School { get; set; }

        public GeneralInfoSession GeneralInfo { get; set; }

        /// <summary>
        /// Replaces the sub-sessions with new empty ones, dropping the user, settings and counts in
        /// memory; stored login data is not touched.
        /// </summary>
        public void Clear()
        {
            Account = new AccountSession();
            School = new SchoolSession();
            GeneralInfo = new GeneralInfoSession();
        }

        /// <summary>
        /// The general service is initialized before the stored login is read, and the call blocks
        /// until it is ready.
        /// </summary>
        public void Initialize()
        {
            Task.Run(async () =>
            {
                await Container.Resolve<IGeneralService>().Initialize();
            }).Wait();


            this.Account.Initialize();

            // Defaults: the timetable ends on day 5, and marks step by 0.5, e.g. 4, 4.5, 5.
            this.School.SchoolSettings = new SchoolModel()
            {
                TimetableLastDay = 5,
                SchoolMarkInterval = 0.5M
            };
        }
    }
}
