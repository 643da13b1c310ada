/*
 * Shared base for a pupil's payment entries: an ID, a PupilPaymentType tag set by the subclasses,
 * and a name, date and amount kept as strings.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models;

public class PupilPaymentBaseModel: BaseEntityModel
{
    public int ID { get; set; }

    public PupilPaymentType PupilPaymentType { get; set; }

    private string _Name;
    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }

    private string _Date;
    public string Date
    {
        get => _Date;
        set => SetField(ref _Date, value);
    }

    private string _Amount;
    public string Amount
    {
        get => _Amount;
        set => SetField(ref _Amount, value);
    }
}
