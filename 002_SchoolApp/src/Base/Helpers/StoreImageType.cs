namespace SchoolApp.Base.Helpers
{
    public enum StoreImageType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        Lesson = 1,
        Workshop = 2,
        News = 3,
    }
}
