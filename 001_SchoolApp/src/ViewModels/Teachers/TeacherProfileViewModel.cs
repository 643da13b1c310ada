/*
 * Backs the teacher profile page: Init takes the TeacherProfileInitialData passed on navigation
 * and exposes its teacher and photo-edit flag as bindable properties.
 */
using System.Windows.Input;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.ViewModels.Teachers;

class TeacherProfileViewModel : BasePageModel
{
    Models.Teacher _Teacher;
    bool _IsPhotoEditable;

    #region init
    public override void Init(object initData)
    {
        base.Init(initData);

        // initData is expected to be a TeacherProfileInitialData; TeacherListViewModel passes one
        // with IsPhotoEditable set to false.
        var _initModel = initData as TeacherProfileInitialData;
        Teacher = _initModel.Teacher;
        IsPhotoEditable = _initModel.IsPhotoEditable;
    }
    #endregion

    #region commands
    public ICommand EditPhotoCommand
    {
        get => new Command(OnEditPhoto);
    }
    #endregion

    #region properties
    public Models.Teacher Teacher
    {
        get { return _Teacher; }
        set
        {
            _Teacher = value;
            RaisePropertyChanged(nameof(Teacher));
        }
    }

    public bool IsPhotoEditable
    {
        get { return _IsPhotoEditable; }
        set
        {
            _IsPhotoEditable = value;
            RaisePropertyChanged(nameof(IsPhotoEditable));
        }
    }
    #endregion

    #region methods
    private void OnEditPhoto()
    {
    }
    #endregion
}

/// <summary>
/// Navigation payload for the profile page, read once in Init.
/// </summary>
public class TeacherProfileInitialData
{
    public Models.Teacher Teacher { get; set; }
    public bool IsPhotoEditable { get; set; }
}
