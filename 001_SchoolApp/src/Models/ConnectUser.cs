namespace SchoolApp.Models
{
    /// <summary>
    /// An account linked to the current user, possibly in another school; IsSelected marks the
    /// account in use.
    /// </summary>
    public class ConnectUser : Base.ViewModels.BaseEntityModel
    {
        public string UserId { get; set; }

        public string Name { get; set; }

        public int SchoolID { get; set; }

        public string SchoolName { get; set; }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetField(ref _IsSelected, value); }
        }
    }
}
