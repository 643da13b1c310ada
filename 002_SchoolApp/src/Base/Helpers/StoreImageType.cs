namespace SchoolApp.Base.Helpers
{
    public enum StoreImageType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member. Photo holds lesson
        /// photos and Home workshop photos, the names the timetable item pages read.
        /// </summary>
        Photo = 1,
        Home = 2,
        News = 3,
    }
}
