/*
 * Parent record whose only validated field is FullName, which fails when null or empty. PupilIds
 * and Pupils are separate lists with no code keeping them matched. Each setter replaces a list
 * whole, so editing a list in place raises no notification.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Models
{
	public class Parent : BaseEntityModel
	{
		
		#region Properties
		
		private int _Id;
		public int Id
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
		
		private List<int> _PupilIds;
		public List<int> PupilIds
		{
			get { return _PupilIds; }
			set { SetField(ref _PupilIds, value); }
		}

		private List<string> _Pupils;
		public List<string> Pupils
		{
			get { return _Pupils; }
			set { SetField(ref _Pupils, value); }
		}
		
		private string _Code;
		public string Code
		{
			get { return _Code; }
			set { SetField(ref _Code, value); }
		}
		
		private bool _HasAccess;
		public bool HasAccess
		{
			get { return _HasAccess; }
			set { SetField(ref _HasAccess, value); }
		}


		#endregion Properties
		
	}
}
