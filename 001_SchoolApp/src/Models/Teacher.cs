/*
 * Holds a teacher's id, full name, disciplines text, custom data rows, photo, avatar list and
 * messaging settings, each kept in a private field and set through SetField.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Helpers;

namespace SchoolApp.Models
{
    public class Teacher : BaseEntityModel
	{
        #region Properties
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }
        int _Id;

        public string FullName { get { return _FullName; } set { SetField(ref _FullName, value); } }
        string _FullName;

        /// <summary>
        /// Disciplines is a string and is stored in the field named _DisciplineIds.
        /// </summary>
        public string Disciplines { get { return _DisciplineIds; } set { SetField(ref _DisciplineIds, value); } }
        string _DisciplineIds;

        public List<TeacherCustomData> CustomData { get { return _CustomData; } set { SetField(ref _CustomData, value); } }
        List<TeacherCustomData> _CustomData;

        public FileStorageModel Photo { get { return _Photo; } set { SetField(ref _Photo, value); } }
        FileStorageModel _Photo;

        public List<SchoolApp.Models.Avatar> Avatar { get { return _Avatar; } set { SetField(ref _Avatar, value); } }
        List<Avatar> _Avatar;

        /// <summary>
        /// IsMessageAllowed and MessageGroupId are set independently, and nothing here keeps them
        /// in step.
        /// </summary>
        public int? MessageGroupId { get { return _MessageGroupId; } set { SetField(ref _MessageGroupId, value); } }
        int? _MessageGroupId;

        public bool IsMessageAllowed { get { return _IsMessageAllowed; } set { SetField(ref _IsMessageAllowed, value); } }
        bool _IsMessageAllowed;

		#endregion
	}
}
