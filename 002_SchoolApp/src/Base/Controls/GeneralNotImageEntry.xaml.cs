/*
 * GeneralEntry subclass that only sets margins: width/15 at each side, width/60 vertically.
 */
using Xamarin.Forms;

namespace SchoolApp.Base.Controls
{
	public class GeneralNotImageEntry : GeneralEntry
	{
		public GeneralNotImageEntry()
		{
			var defaultMargin = App.ScreenWidth / 15;
			Margin = new Thickness(defaultMargin, defaultMargin / 4, defaultMargin, defaultMargin / 4);
		}
	}
}
