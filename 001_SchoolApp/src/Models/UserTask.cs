/*
 * Bindable task model whose Status and Priority setters derive display text, colours and the
 * next-action button from the enum value, and whose comment list setter picks a badge colour and a
 * count. These derived properties are filled only by the setters, so a new UserTask has null texts
 * and colours until Status, Priority and UserTaskComments are assigned. UserTaskComment is a plain
 * record of one comment's author, text and creation date.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using SchoolApp.Base.ViewModels;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class UserTask : BaseEntityModel
    {
        private int _Id;
        private string _Name;
        private string _Description;
        private string _UserID;
        private string _UserFullName;
        private string _Date;
        private string _CreatedDate;

        private MobileUserTaskStatus _Status;
        private Color _StatusColor;
        private string _StatusText;
        private string _StatusActionText;
        private string _StatusActionIcon;
        private Color _StatusActionColor;
        private Color _StatusActionTextColor;

        private MobileUserTaskPriority _Priority;
        private Color _PriorityColor;
        private string _PriorityText;

        private List<UserTaskComment> _UserTaskComments;

        private Color _CommentBackgroundColor;

        public int Id { get => _Id; set => SetField(ref _Id, value); }
        public string Name { get => _Name; set => SetField(ref _Name, value); }
        public string Description { get => _Description; set => SetField(ref _Description, value); }
        public string UserID { get => _UserID; set => SetField(ref _UserID, value); }
        public string UserFullName { get => _UserFullName; set => SetField(ref _UserFullName, value); }
        public string Date { get => _Date; set => SetField(ref _Date, value); }
        public string CreatedDate { get => _CreatedDate; set => SetField(ref _CreatedDate, value); }

        public MobileUserTaskStatus Status
        {
            get => _Status; set
            {
                // StatusChanged runs after every assignment, even one that leaves the value
                // unchanged, so setting the same status again re-applies all derived properties.
                SetField(ref _Status, value);
                StatusChanged();
            }
        }
        /// <summary>
        /// Like the other derived status properties it has a public setter; a direct assignment
        /// lasts only until the next Status assignment rewrites it.
        /// </summary>
        public Color StatusColor { get => _StatusColor; set => SetField(ref _StatusColor, value); }
        public string StatusText { get => _StatusText; set => SetField(ref _StatusText, value); }
        public string StatusActionText { get => _StatusActionText; set => SetField(ref _StatusActionText, value); }
        public string StatusActionIcon { get => _StatusActionIcon; set => SetField(ref _StatusActionIcon, value); }
        public Color StatusActionColor { get => _StatusActionColor; set => SetField(ref _StatusActionColor, value); }
        public Color StatusActionTextColor { get => _StatusActionTextColor; set => SetField(ref _StatusActionTextColor, value); }

        public MobileUserTaskPriority Priority 
        {
            get => _Priority; set
            {
                // PriorityChanged runs on every assignment, as with Status.
                SetField(ref _Priority, value);     
                PriorityChanged();
            }
        }
        public Color PriorityColor { get => _PriorityColor; set => SetField(ref _PriorityColor, value); }
        public string PriorityText { get => _PriorityText; set => SetField(ref _PriorityText, value); }

        public List<UserTaskComment> UserTaskComments
        {
            get => _UserTaskComments; set
            {
                SetField(ref _UserTaskComments, value);
                // Only assigning a new list runs this logic; adding to or removing from the
                // current list keeps the old colour and count. A non-empty list selects the first
                // fixed colour, and a null or empty list selects the second.
                if (UserTaskComments != null && UserTaskComments.Any())
                {
                    CommentBackgroundColor = Color.FromArgb("#7266BA");
                }
                else
                {
                    CommentBackgroundColor = Color.FromArgb("#27C24C");
                }
                // UserTaskCommentsCount has no backing field, so its change is announced here for
                // bindings to read it again.
                OnPropertyChanged(nameof(UserTaskCommentsCount));
            }
        }
        public Color CommentBackgroundColor { get => _CommentBackgroundColor; set => SetField(ref _CommentBackgroundColor, value); }
        public int? UserTaskCommentsCount
        {
            get
            {
                // Null for both a missing and an empty list: 0 comments gives null and 3 gives 3,
                // so the value is never 0.
                if(UserTaskComments == null || !UserTaskComments.Any())
                {
                    return null;
                }
                return UserTaskComments.Count;
            }
        }

        /// <summary>
        /// Maps the status to its label, badge colour and the action offered next: None offers
        /// Accept, Accepted offers Begin, and InProcess offers Finish.
        /// </summary>
        private void StatusChanged()
        {
            switch (Status)
            {
                case MobileUserTaskStatus.None:
                    {
                        StatusText = ResourceStrings.NotStarted;
                        StatusColor = Color.FromArgb("#5D9CEC");

                        StatusActionText = ResourceStrings.Accept;
                        // The action icon is a one-character glyph string stored next to the
                        // action text.
                        StatusActionIcon = "\uF00C";
                        StatusActionColor = Color.FromArgb("#FF902B");
                        StatusActionTextColor = Colors.White;
                    }
                    break;
                case MobileUserTaskStatus.InProcess:
                    {
                        StatusText = ResourceStrings.InProcess;
                        StatusColor = Color.FromArgb("#FAD732");

                        StatusActionText = ResourceStrings.Finish;
                        StatusActionIcon = "\uF164";
                        StatusActionColor = Color.FromArgb("#27C24C");
                        StatusActionTextColor = Colors.White;
                    }
                    break;
                // Completed sets only the label and colour; the action text, icon and colours keep
                // whatever an earlier status left in them.
                case MobileUserTaskStatus.Completed:
                    {
                        StatusText = ResourceStrings.Completed;
                        StatusColor = Color.FromArgb("#27C24C");
                    }
                    break;
                case MobileUserTaskStatus.Accepted:
                    {
                        StatusText = ResourceStrings.Accepted;
                        StatusColor = Color.FromArgb("#FF902B");

                        StatusActionText = ResourceStrings.Begin;
                        StatusActionIcon = "\uF04B";
                        StatusActionColor = Color.FromArgb("#FAD732");
                        // Accepted is the only case that uses black action text.
                        StatusActionTextColor = Colors.Black;
                    }
                    break;
                // Unlisted values are shown like None, but the action colours are left unchanged.
                default:
                    {
                        StatusText = ResourceStrings.NotStarted;
                        StatusColor = Color.FromArgb("#5D9CEC");

                        StatusActionText = ResourceStrings.Accept;
                        StatusActionIcon = "\uF00C";
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps Low, Medium and High to a resource label and a fixed colour; any other value is
        /// shown as Low.
        /// </summary>
        private void PriorityChanged()
        {
            switch (Priority)
            {
                case MobileUserTaskPriority.Low:
                    {
                        PriorityText = ResourceStrings.Low;
                        PriorityColor = Color.FromArgb("#FFCDD2");
                    }
                    break;
                case MobileUserTaskPriority.Medium:
                    {
                        PriorityText = ResourceStrings.Medium;
                        PriorityColor = Color.FromArgb("#E88282");
                    }
                    break;
                case MobileUserTaskPriority.High:
                    {
                        PriorityText = ResourceStrings.High;
                        PriorityColor = Color.FromArgb("#E53935");
                    }
                    break;
                default:
                    {
                        PriorityText = ResourceStrings.Low;
                        PriorityColor = Color.FromArgb("#FFCDD2");
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// One comment on a task; CreatedDate is kept as text.
    /// </summary>
    public class UserTaskComment : BaseEntityModel
    {
        private int _Id;
        private string _Text;
        private string _UserID;
        private string _UserFullName;
        private string _CreatedDate;

        public int Id { get => _Id; set => SetField(ref _Id, value); }
        public string Text { get => _Text; set => SetField(ref _Text, value); }
        public string UserID { get => _UserID; set => SetField(ref _UserID, value); }
        public string UserFullName { get => _UserFullName; set => SetField(ref _UserFullName, value); }
        public string CreatedDate { get => _CreatedDate; set => SetField(ref _CreatedDate, value); }

    }

}
