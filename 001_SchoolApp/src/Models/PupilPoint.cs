/*
 * Groups a pupil's points under one name: the summed value, the list of dated history entries
 * behind it, and a type name and item type set as plain properties.
 */
using System.Collections.Generic;

namespace SchoolApp.Models;

public class PupilPoint : Base.ViewModels.BaseEntityModel
{
    private string _Name;
    public string Name
    {
        get => _Name;
        set => SetField(ref _Name, value);
    }

    private decimal _SumPoints;
    public decimal SumPoints
    {
        get => _SumPoints;
        set => SetField(ref _SumPoints, value);
    }

    private List<HistoryPupilPoint> _HistoryPupilPoints;
    public List<HistoryPupilPoint> HistoryPupilPoints
    {
        get => _HistoryPupilPoints;
        set => SetField(ref _HistoryPupilPoints, value);
    }

    public string PointTypeName { get; set; }

    public PointItemType PointItemType { get; set; }
}
