/*
 * Workshop record whose only validated field is Name, which fails when null or empty. ClassRoomId
 * and TeacherIds sit beside the ClassRoom and Teachers objects with no code keeping them matched.
 * Every setter goes through SetField, so the list properties notify when assigned, not when edited
 * in place.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Models
{
	public class Workshop : BaseEntityModel
	{
		
		#region Properties
		
		private int _Id;
		public int Id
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
		
		private int? _ClassRoomId;
		public int? ClassRoomId
		{
			get { return _ClassRoomId; }
			set { SetField(ref _ClassRoomId, value); }
		}
		
		private List<int> _TeacherIds;
		public List<int> TeacherIds
		{
			get { return _TeacherIds; }
			set { SetField(ref _TeacherIds, value); }
		}

		private ClassRoom _ClassRoom;
		public ClassRoom ClassRoom
		{
			get { return _ClassRoom; }
			set { SetField(ref _ClassRoom, value); }
		}

		private List<Teacher> _Teachers;
		public List<Teacher> Teachers
		{
			get { return _Teachers; }
			set { SetField(ref _Teachers, value); }
		}

		private List<string> _Times;
		public List<string> Times
		{
			get { return _Times; }
			set { SetField(ref _Times, value); }
		}


		#endregion Properties
		
	}
}
