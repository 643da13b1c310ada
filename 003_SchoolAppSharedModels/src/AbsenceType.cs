namespace SchoolApp.Shared.Models
{
    /// <summary>
    /// Type of pupil's absence on a lesson
    /// </summary>
    public enum AbsenceType
    {
        /// <summary>
        /// Present in lesson
        /// </summary>
        Present = 0,
        /// <summary>
        /// Absent without any reason
        /// </summary>
        NoReason = 1,
        /// <summary>
        /// Absence caused by sickness
        /// </summary>
        Sickness = 2,
        /// <summary>
        /// Absence caused by serious reason
        /// </summary>
        SeriousReason = 3,
        /// <summary>
        /// Absence caused by self-insulation
        /// </summary>
        SelfInsulation = 4,
        /// <summary>
        /// Absence caused by distance learning
        /// </summary>
        DistanceLearning = 5,
        /// <summary>
        /// Absence caused by temporarily displaced person
        /// </summary>
        TemporarilyDisplacedPerson = 6,
        /// <summary>
        /// Absence caused by study abroad
        /// </summary>
        StudyAbroad = 7,
        /// <summary>
        /// Absence caused by family learning
        /// </summary>
        FamilyLearning = 8,
        /// <summary>
        /// Absence caused by additional reason
        /// </summary>
        Additional = 9,
        /// <summary>
        /// Absence caused by externship
        /// </summary>
        Externship = 10
    }
}
