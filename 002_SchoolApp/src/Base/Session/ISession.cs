using System.Linq;

namespace SchoolApp.Base.Session
{
    public interface ISession
    {
        bool IsExternalToolOpened { get; set; }

        /// <summary>
        /// Account, School and GeneralInfo each have setters, so any one can be replaced apart from
        /// Clear and Initialize.
        /// </summary>
        AccountSession Account { get; set; }

        SchoolSession School { get; set; }

        GeneralInfoSession GeneralInfo { get; set; }

        /// <summary>
        /// Clear data from session.
        /// </summary>
        void Clear();

        /// <summary>
        /// Initialize data in session.
        /// </summary>
        void Initialize();
    }
}
