/*
 * User record whose only validated field is FullName, which fails when null or empty; Email is not
 * checked here. Id is a string, unlike the other models' ids. UserGroupId and UserGroup are
 * separate values that no setter keeps matched.
 */
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Models
{
	public class User : BaseEntityModel
	{
		
		#region Properties
		
		private string _Id;
		public string Id
		{
			get { return _Id; }
			set { SetField(ref _Id, value); }
		}
		
		private string _FullName;
		[Validation(ValidationType.NotEmpty, "Ім'я і Прізвище")]
		public string FullName
		{
			get { return _FullName; }
			set { SetField(ref _FullName, value); }
		}
		
		private string _Email;
		public string Email
		{
			get { return _Email; }
			set { SetField(ref _Email, value); }
		}
		
		private string _Code;
		public string Code
		{
			get { return _Code; }
			set { SetField(ref _Code, value); }
		}
		
		private int _UserGroupId;
		public int UserGroupId
		{
			get { return _UserGroupId; }
			set { SetField(ref _UserGroupId, value); }
		}
		
		private UserGroup _UserGroup;
		public UserGroup UserGroup
		{
			get { return _UserGroup; }
			set { SetField(ref _UserGroup, value); }
		}


		#endregion Properties
		
	}
}
