/*
 * Lists five page kinds; Regular, being first, has the default value zero.
 */
namespace SchoolApp.Base.MasterDetailNavigation
{
    public enum PageType
    {
        Regular,
        MainGeneral,
        Login,
        Profile,
        MainSchool
    }
}
