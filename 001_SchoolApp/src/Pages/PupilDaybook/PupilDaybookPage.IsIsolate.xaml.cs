/*
 * Lets Shell navigation set IsIsolate on this page from a query parameter of the same name.
 */
#nullable disable
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.PupilDaybook;

[QueryProperty(nameof(IsIsolate), nameof(IsIsolate))]
public partial class PupilDaybookPage : BasePage
{
	/// <summary>
	/// Stays false when the navigation query leaves this parameter out.
	/// </summary>
	public bool IsIsolate { get; set; }
}
