/*
 * Bindable account models: User holds a string Id, name, email, code and its group, while
 * UserGroup holds a nullable int Id and a name.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class User : BaseEntityModel
    {
        private string _Id;
        public string Id { get => _Id; set => SetField(ref _Id, value); }

        private string _FullName;
        public string FullName { get => _FullName; set => SetField(ref _FullName, value); }

        private string _Email;
        public string Email { get => _Email; set => SetField(ref _Email, value); }

        private string _Code;
        public string Code { get => _Code; set => SetField(ref _Code, value); }

        /// <summary>
        /// UserGroupId and UserGroup are set separately; nothing here keeps the ID in step with the
        /// object.
        /// </summary>
        private int _UserGroupId;
        public int UserGroupId { get => _UserGroupId; set => SetField(ref _UserGroupId, value); }

        private UserGroup _UserGroup;
        public UserGroup UserGroup { get => _UserGroup; set => SetField(ref _UserGroup, value); }
    }

    public class UserGroup:BaseEntityModel
    {
        private int? _Id;
        public int? Id { get => _Id; set => SetField(ref _Id, value); }

        private string _Name;
        public string Name { get => _Name; set => SetField(ref _Name, value); }
    }

}
