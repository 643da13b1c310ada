/*
 * Lookup entity pairing an id with a name; ActivityTimetable refers to it through ActivityTypeId
 * and ActivityType.
 */
using SchoolApp.Base.ViewModels;
namespace SchoolApp.Models;

public class ActivityType : BaseEntityModel
{
    private int _Id;
    private string _Name;
    
    public int Id
    {
        get => _Id;
        set => SetField(ref _Id, value);
    }

    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }
}
