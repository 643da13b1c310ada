/*
 * Text and image pair used in a timetable entry's Icons; both go through SetField, and with no
 * validated properties, Validate always succeeds.
 */
using SchoolApp.Base.ViewModels;
using Xamarin.Forms;


namespace SchoolApp.Models
{
	public class TimetableIcon : BaseEntityModel
	{
		
		#region Properties
		
		private string _Text;
		public string Text
		{
			get { return _Text; }
			set { SetField(ref _Text, value); }
		}
		
		private FileImageSource _Icon;
		public FileImageSource Icon
		{
			get { return _Icon; }
			set { SetField(ref _Icon, value); }
		}


		#endregion Properties
		
	}
}
