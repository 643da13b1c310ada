namespace SchoolApp.Base.MasterDetailNavigation
{
    /// <summary>
    /// Members are unnumbered, so Regular is zero and the default.
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// Klasicna stranica
        /// </summary>
        Regular,

        /// <summary>
        /// Glavna stranica
        /// </summary>
        Main,

        /// <summary>
        /// Login stranica
        /// </summary>
        Login,
        Profile
    }
}
