/*
 * User group with a nullable Id; Name must be non-null and non-empty for BaseEntityModel.Validate
 * to pass, otherwise the message names the field.
 */
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Models
{
	public class UserGroup : BaseEntityModel
	{
		
		#region Properties
		
		private int? _Id;
		public int? Id
		{
			get { return _Id; }
			set { SetField(ref _Id, value); }
		}
		
		private string _Name;
		[Validation(ValidationType.NotEmpty, "Ім'я")]
		public string Name
		{
			get { return _Name; }
			set { SetField(ref _Name, value); }
		}


		#endregion Properties
		
	}
}
