/*
 * Whether a point change adds or subtracts.
 */
namespace SchoolApp.Pages.PupilPoint.Popups
{
    public enum ManipulationPointEnum { Add, Subtract }
}
