/*
 * Holds one bindable row of the pupil picker, with every setter going through SetField.
 * IsAvailable decides whether a tap may toggle the row, and IsSelected carries the choice.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.ViewModels.Lessons;

public class WorkshopPupilModel : PropertyChangedBase
{
    public int PupilID
    {
        get => _PupilID;
        set => SetField(ref _PupilID, value);
    }
    int _PupilID;

    public string FullName
    {
        get => _FullName;
        set => SetField(ref _FullName, value);
    }
    string _FullName;

    public string AnotherWorkshopName
    {
        get => _AnotherWorkshopName;
        set => SetField(ref _AnotherWorkshopName, value);
    }
    string _AnotherWorkshopName;

    public bool IsAvailable
    {
        get => _IsAvailable;
        set => SetField(ref _IsAvailable, value);
    }
    bool _IsAvailable;

    /// <summary>
    /// Changed only for available rows, and read by the view model when saving.
    /// </summary>
    public bool IsSelected
    {
        get => _IsSelected;
        set => SetField(ref _IsSelected, value);
    }
    bool _IsSelected;
}
