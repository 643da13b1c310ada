/*
 * Lists the selected pupil's teachers and opens either a teacher's profile or a message thread
 * with them. On each pupil change, onPupilChanged starts loading the message groups without
 * waiting and fetches the teacher list. Each entry becomes a Teacher model with a combined
 * discipline text and a messaging flag. _IsMessageAllowed, read from the school's menu settings in
 * Init, feeds that flag. MessageCommand searches _MessageGroupListModel, filled by the message
 * group callback, to pick the thread it navigates to.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SchoolApp.Base.Page;
using SchoolApp.Base.Session;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.Pages.Messages;
using SchoolApp.Pages.Teachers;
using SchoolApp.RestService;
using SchoolApp.ViewModels.Messages;
using SchoolApp.Shared.Models;
using SchoolApp.Synchronization;
using ServiceHelper = SchoolApp.Base.Helpers.ServiceHelper;
using Syncfusion.Maui.DataSource.Extensions;

namespace SchoolApp.ViewModels.Teachers;

public class TeacherListViewModel : BasePupilPageModel
{
    private MessageGroupListModel _MessageGroupListModel;

    /// <summary>
    /// Set while a profile page is being pushed, so repeated taps do not push it twice.
    /// </summary>
    private bool _isNavigating;

    #region properties

    private ObservableCollection<Models.Teacher> _Items;

    public ObservableCollection<Models.Teacher> Items
    {
        get { return _Items; }
        set
        {
            _Items = value;
            RaisePropertyChanged(nameof(Items));
        }
    }

    protected override List<FilterType> FetchTypes =>
        new() { FilterType.Pupil };

    bool _IsMessageAllowed = false;

    #endregion

    #region init
    public override void Init(object initData)
    {
        Items = new ObservableCollection<Models.Teacher>();

        base.Init(initData);

        // Messaging is offered only when the school's menu contains the teachers message page; a
        // missing link anywhere in the session chain gives false.
        _IsMessageAllowed = ServiceHelper.GetService<ISession>()?.School?.SchoolSettings?.AppMenuItems?.Any(x => x.Page == AppMenuType.TeachersMessage) ?? false;
    }
    #endregion

    #region methods
    protected override async Task onPupilChanged(bool initial)
    {
        // Only a pupil selection loads data. The message groups are requested without awaiting, so
        // they load alongside the teacher list, and _MessageGroupListModel may still hold earlier
        // data when the teachers appear.
        if (SelectedFilter.SelectedType == FilterType.Pupil)
        {
            //get message group list data
            _ = GetMessageGroups();

            //get teacher list
            List<PupilTeacherModel> result = await ServiceHelper.GetService<ITeacherService>().GetTeacherList(SelectedFilter.SelectedID);

            if (result != null)
            {
                // Label shown for a teacher who is the pupil's class teacher, taken from the
                // school's person settings.
                string classTeacherName = ServiceHelper.GetService<ISession>().School.SchoolSettings.PersonSettings.ClassTeacherName;

                #region items init
                // Aggregate throws on an empty sequence, hence the Any checks before the names are
                // joined with commas. For example, a class teacher who teaches Math and Physics
                // and has Library as other gets the class teacher label, "Math, Physics" and
                // "Library" on three lines.
                var model = result.Select(x =>
                {
                    //class teacher
                    var classTeacherText = x.Disciplines.Any(d => d.DisciplineType == PupilTeacherDisciplineType.ClassTeacher) ?
                        classTeacherName : string.Empty;

                    //discipline
                    var disciplineText = x.Disciplines.Any(d => d.DisciplineType == PupilTeacherDisciplineType.Discipline) ?
                        x.Disciplines.Where(d => d.DisciplineType == PupilTeacherDisciplineType.Discipline)
                            .Select(d => d.DisciplineName)
                            .Aggregate((i, j) => i + ", " + j) : string.Empty;

                    //other
                    var otherText = x.Disciplines.Any(d => d.DisciplineType == PupilTeacherDisciplineType.Other) ?
                        x.Disciplines.Where(d => d.DisciplineType == PupilTeacherDisciplineType.Other)
                            .Select(d => d.DisciplineName)
                            .Aggregate((i, j) => i + ", " + j) : string.Empty;

                    //discipline text
                    string disciplineDescText = classTeacherText + (classTeacherText != string.Empty && disciplineText != string.Empty ? Environment.NewLine : string.Empty) + disciplineText;
                    // A newline is added only between two non-empty parts, so a teacher with only
                    // other entries gets just that text with no leading blank line.
                    disciplineDescText += (disciplineDescText != string.Empty && otherText != string.Empty ? Environment.NewLine : string.Empty) + otherText;

                    //init teacher model
                    Models.Teacher model = new Models.Teacher
                    {
                        Id = x.TeacherID,
                        FullName = x.TeacherFullName,
                        Disciplines = disciplineDescText,
                        CustomData = x.CustomData?.Select(c =>
                        {
                            return new Models.TeacherCustomData(c.Name, c.Value.GetCustomDataValue());
                        }).ToList() ?? new List<Models.TeacherCustomData>()
                    };

                    model.Photo = x.Photo;
                    model.Avatar = Models.Avatar.GetAvatar(x.TeacherFullName, x.PhotoURL, x.PhotoURL);
                    model.MessageGroupId = x.MessageGroupID;
                    // Messaging needs all three: the school setting, a message group for the
                    // teacher, and a current user who is a parent or a pupil.
                    model.IsMessageAllowed = _IsMessageAllowed && x.MessageGroupID != null && (AccountManager.Instance.CurrentUser.UserType == UserGroupType.Parent || AccountManager.Instance.CurrentUser.UserType == UserGroupType.Pupil);

                    return model;
                }).ToList();

                // The list is refilled in place rather than replaced, so the bound collection
                // instance stays the same.
                if (Items == null)
                    Items = new ObservableCollection<Models.Teacher>(model);
                else
                {
                    Items.Clear();
                    foreach (var p in model)
                    {
                        Items.Add(p);
                    }
                }
                #endregion
            }
            else if (!initial)
                Items?.Clear();

            // IsEmpty is true when the list is null or holds no teachers, including after a null
            // result on the initial call.
            IsEmpty = !(Items?.Any() == true);
        }
    }

    async Task GetMessageGroups()
    {
        //get data
        await ServiceHelper.GetService<IMessageService>().GetMessageGroupData(true, data =>
        {
            // The data is only stored here; OnMessage reads it later, so a message tap before this
            // callback runs finds no group and does nothing.
            _MessageGroupListModel = data;
        }, true);
    }
    #endregion

    #region commands
    public ICommand OpenTeacherProfileCommand
    {
        get => new Command<Models.Teacher>(OnOpenTeacherProfile);
    }
    async void OnOpenTeacherProfile(Models.Teacher teacher)
    {
        if (_isNavigating)
        {
            return;
        }

        // The finally block clears the flag even if navigation throws, so a failed push does not
        // block later taps.
        try
        {
            _isNavigating = true;

            await this.PushPageModel<TeacherProfileViewModel, TeacherProfilePage>(new TeacherProfileInitialData
            {
                Teacher = teacher,
                IsPhotoEditable = false
            });
        }
        finally
        {
            _isNavigating = false;
        }
    }

    public ICommand MessageCommand
    {
        get => new Command<Models.Teacher>(OnMessage);
    }
    /// <summary>
    /// The sender group is the first one whose name contains the selected filter text. An existing
    /// conversation with the teacher's message group is reused; otherwise a new, not-received
    /// MessageModel addressed to that group is passed. Without a matching group the tap does
    /// nothing.
    /// </summary>
    async void OnMessage(Models.Teacher teacher)
    {
        //get message group
        var messageGroup = _MessageGroupListModel?.MessageGroupModels?.Any() == true ?
                                _MessageGroupListModel?.MessageGroupModels?.FirstOrDefault(x => x.MessageGroupName.Contains(FilterModel.SelectedText)) : null;

        if (messageGroup != null)
        {
            //send with message group id - find by group Id
            var messageModel = messageGroup.MessageModels.FirstOrDefault(x => x.MessageGroupToID == teacher.MessageGroupId.Value);

            //push message list
            await PageNavigation.NavigateAsync<Messages.MessageListViewModel, MessageListPage>(new MessageListViewModelInitData
            {
                MessageModel = messageModel ?? new MessageModel { MessageGroupToID = teacher.MessageGroupId.Value, IsReceived = false },
                MessageGroupModel = messageGroup,
                SelectedSenderMessageGroupID = messageGroup.MessageGroupID
            });
        }
    }
    #endregion
}
