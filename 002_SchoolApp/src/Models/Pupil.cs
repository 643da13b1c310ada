/*
 * Pupil record: FirstName and LastName must both be non-empty for BaseEntityModel.Validate, and
 * the message names the first that fails. Class and Parents hold related objects beside ClassId
 * and ParentIds, and no setter keeps each pair matched.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Models
{
	public class Pupil : BaseEntityModel
	{
		
		#region Properties
		
		private int _Id;
		public int Id
		{
			get { return _Id; }
			set { SetField(ref _Id, value); }
		}
		
		private string _FirstName;
		[Validation(ValidationType.NotEmpty, "Ім'я")]
		public string FirstName
		{
			get { return _FirstName; }
			set { SetField(ref _FirstName, value); }
		}
		private string _LastName;
		[Validation(ValidationType.NotEmpty, "Прізвище")]
		public string LastName
		{
			get { return _LastName; }
			set { SetField(ref _LastName, value); }
		}
		/// <summary>
		/// Computed on each read and never notified, so setting FirstName or LastName raises no
		/// change for FullName. With LastName "B" and FirstName "A" it gives "B A"; a null LastName
		/// gives " A".
		/// </summary>
		public string FullName
		{
			get { return $"{LastName} {FirstName}"; }
		}
		private DateTime? _Birthday;
		public DateTime? Birthday
		{
			get { return _Birthday; }
			set { SetField(ref _Birthday, value); }
		}
		
		private int? _ClassId;
		public int? ClassId
		{
			get { return _ClassId; }
			set { SetField(ref _ClassId, value); }
		}
		
		private Class _Class;
		public Class Class
		{
			get { return _Class; }
			set { SetField(ref _Class, value); }
		}
		
		private List<int> _ParentIds;
		public List<int> ParentIds
		{
			get { return _ParentIds; }
			set { SetField(ref _ParentIds, value); }
		}

		private List<Parent> _Parents;
		public List<Parent> Parents
		{
			get { return _Parents; }
			set { SetField(ref _Parents, value); }
		}


		#endregion Properties
		
	}
}
