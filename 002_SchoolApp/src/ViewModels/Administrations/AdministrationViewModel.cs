/*
 * Backs the administration dashboard. Each time the page appears, it refreshes the counters held
 * in the session's shared GeneralInfo and copies them into a fresh Administration object for
 * binding. Each command pushes one list page model while a loading dialog is shown. This makes the
 * dashboard the entry point to the class room, class, discipline, parent, pupil, teacher, user and
 * meal group lists.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using SchoolApp.ViewModels.Pupils;
using Xamarin.Forms;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using FreshMvvm;
using SchoolApp.Base.Session;
using SchoolApp.ViewModels.Disciplines;
using SchoolApp.ViewModels.Teachers;
using SchoolApp.ViewModels.Users;
using SchoolApp.ViewModels.Classes;
using SchoolApp.ViewModels.Parents;
using SchoolApp.ViewModels.Meals;

namespace SchoolApp.ViewModels.Administrations
{
    public class AdministrationViewModel : BasePageModel
    {
        private Administration _Administration;
        /// <summary>
        /// The setter raises change notification, so the view updates when a whole new object is
        /// assigned, as ViewIsAppearing does.
        /// </summary>
        public Administration Administration
        {
            get { return _Administration; }
            set { _Administration = value; RaisePropertyChanged("Administration"); }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
        }

        /// <summary>
        /// Runs on every appearance, including a return from one of the list pages, so counts
        /// changed there show up here. It is async void because it overrides an event handler.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The loading dialog is disposed when the block ends, which is after the awaited
            // refresh completes.
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                // GeneralInfo comes from the session registered in the FreshIOC container and is
                // shared with the rest of the app.
                var info = FreshIOC.Container.Resolve<ISession>().GeneralInfo;

                // Awaited before the copy so the snapshot holds the refreshed numbers rather than
                // the previous ones.
                await info.RefreshNumbers();

                Administration = new Administration()
                {
                    NumberOfClasses = info.NumberOfClasses,
                    NumberOfClassRooms = info.NumberOfClassRooms,
                    NumberOfDisciplines = info.NumberOfDisciplines,
                    NumberOfParents = info.NumberOfParents,
                    NumberOfPupil = info.NumberOfPupil,
                    NumberOfTeachers = info.NumberOfTeachers,
                    NumberOfUsers = info.NumberOfUsers,
                    NumberOfMeals = info.NumberOfMeals
                };
            }
        }

        #region Commands

        /// <summary>
        /// Each read of a command property builds a new Command bound to its handler.
        /// </summary>
        public ICommand OpenClassRoomsCommand
        {
            get { return new Command(OnOpenClassRooms); }
        }

        public ICommand OpenClassesCommand
        {
            get { return new Command(OnOpenClasses); }
        }

        public ICommand OpenDisciplinesCommand
        {
            get { return new Command(OnOpenDisciplines); }
        }

        public ICommand OpenParentsCommand
        {
            get { return new Command(OnOpenParents); }
        }

        public ICommand OpenPupilsCommand
        {
            get { return new Command(OnOpenPupils); }
        }

        public ICommand OpenTeachersCommand
        {
            get { return new Command(OnOpenTeachers); }
        }

        public ICommand OpenUsersCommand
        {
            get { return new Command(OnOpenUsers); }
        }

        public ICommand OpenMealsCommand
        {
            get { return new Command(OnOpenMeals); }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Each handler keeps the loading dialog up until the pushed page model's navigation
        /// completes.
        /// </summary>
        private async void OnOpenClassRooms()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<ClassRooms.ClassRoomListViewModel>(true);
            }
        }

        private async void OnOpenClasses()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<ClassListViewModel>(true);
            }
        }

        private async void OnOpenDisciplines()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<DisciplineListViewModel>(true);
            }
        }

        private async void OnOpenParents()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<ParentListViewModel>(true);
            }
        }

        private async void OnOpenPupils()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<PupilListViewModel>(true);
            }
        }

        private async void OnOpenTeachers()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<TeacherListViewModel>(true);
            }
        }

        private async void OnOpenUsers()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<UserListViewModel>(true);
            }
        }

        private async void OnOpenMeals()
        {
            using (UserDialogs.Instance.Loading("Завантаження"))
            {
                await CoreMethods.PushPageModel<MealGroupListViewModel>(true);
            }
        }
        #endregion
    }
}
