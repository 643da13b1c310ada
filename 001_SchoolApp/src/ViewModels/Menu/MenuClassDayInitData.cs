/*
 * Carries the class ID and day passed into the menu day overview.
 */
using System;

namespace SchoolApp.ViewModels.Menu
{
	public class MenuClassDayInitData
	{
		public int      ClassID { get; set; }
		public DateTime Date    { get; set; }
	}
}
