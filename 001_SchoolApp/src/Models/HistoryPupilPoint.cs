/*
 * Holds one dated entry of a pupil's point history: a date, a comment and a decimal point value,
 * each stored through the base model's SetField.
 */
using System;

namespace SchoolApp.Models;

public class HistoryPupilPoint : Base.ViewModels.BaseEntityModel
{
    private DateTime _Date;
    public DateTime Date
    {
        get => _Date;
        set => SetField(ref _Date, value);
    }

    private string _Comment;
    public string Comment
    {
        get => _Comment;
        set => SetField(ref _Comment, value);
    }

    private decimal _Point;
    public decimal Point
    {
        get => _Point;
        set => SetField(ref _Point, value);
    }
}
