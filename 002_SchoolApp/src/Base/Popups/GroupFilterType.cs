namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// Types of group filtering.
    /// </summary>
    public enum GroupFilterType
    {
        /// <summary>
        /// No filter.
        /// </summary>
        None = 0,

        /// <summary>
        /// Class, Pupil and Teacher follow None and take 1, 2 and 3.
        /// </summary>
        Class,

        Pupil,

        Teacher

    }
}
