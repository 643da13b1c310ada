/*
 * Teacher record whose only validated field is FullName, which fails when null or empty.
 * DisciplineIds and Disciplines are separate lists, each replaced whole through SetField. SetField
 * compares them by reference, so reassigning the same list still notifies but marks no
 * modification. Edits inside a list raise nothing.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Models
{
	public class Teacher : BaseEntityModel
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
		
		private List<int> _DisciplineIds;
		public List<int> DisciplineIds
		{
			get { return _DisciplineIds; }
			set { SetField(ref _DisciplineIds, value); }
		}

		private List<Discipline> _Disciplines;
		public List<Discipline> Disciplines
		{
			get { return _Disciplines; }
			set { SetField(ref _Disciplines, value); }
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
