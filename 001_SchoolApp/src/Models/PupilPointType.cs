/*
 * Describes one kind of point by ID and name, with decimal Step, Min and Max values; the class
 * only stores them and does no range checks itself.
 */
namespace SchoolApp.Models;

public class PupilPointType : Base.ViewModels.BaseEntityModel
{
    public int ID { get; set; }

    private string _Name;
    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }

    private decimal _Step;
    public decimal Step
    {
        get => _Step;
        set => SetField(ref _Step, value);
    }

    private decimal _Min;
    public decimal Min
    {
        get => _Min;
        set => SetField(ref _Min, value);
    }

    private decimal _Max;
    public decimal Max
    {
        get => _Max;
        set => SetField(ref _Max, value);
    }
}
