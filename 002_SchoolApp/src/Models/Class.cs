/*
 * Describes a school class by name and integer grade, with an optional supervising teacher held
 * both as a nullable id and as a Teacher object.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class Class : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        private string _Name;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Ім'я")]
        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }

        /// <summary>
        /// Grade is a non-nullable int under a NotEmpty check, so when unset it holds zero rather
        /// than null.
        /// </summary>
        private int _Grade;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Ступінь")]
        public int Grade { get { return _Grade; } set { SetField(ref _Grade, value); } }

        /// <summary>
        /// SupervisorID and Supervisor are separate fields; setting one leaves the other unchanged.
        /// </summary>
        private int? _SupervisorID;
        public int? SupervisorID { get { return _SupervisorID; } set { SetField(ref _SupervisorID, value); } }

        private Teacher _Supervisor;
        public Teacher Supervisor { get { return _Supervisor; } set { SetField(ref _Supervisor, value); } }
    }
}
