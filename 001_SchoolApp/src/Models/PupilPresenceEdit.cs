/*
 * Holds one pupil's editable attendance row and lets a listener react whenever IsPresent is set.
 */
using SchoolApp.Base.ViewModels;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models;

public class PupilPresenceEdit: BaseEntityModel
{
    /// <summary>
    /// A public delegate field assigned from outside; it receives the changed row itself.
    /// </summary>
    public Action<PupilPresenceEdit> IsPresentChanged;

    private int _PupilId;
    public int PupilId
    {
        get => _PupilId;
        set => SetField(ref _PupilId, value);
    }

    private string _PupilFullName;
    public string PupilFullName
    {
        get => _PupilFullName;
        set => SetField(ref _PupilFullName, value);
    }

    private List<Avatar> _Avatar;
    public List<Avatar> Avatar
    {
        get => _Avatar;
        set => SetField(ref _Avatar, value);
    }

    private string _Comment;
    public string Comment
    {
        get => _Comment;
        set => SetField(ref _Comment, value);
    }

    private bool _IsPresent;
    public bool IsPresent
    {
        get => _IsPresent;
        set
        {
            SetField(ref _IsPresent, value);
            // Fires after SetField on every set, even when the value is unchanged, since
            // SetField's result is not checked; with no listener, the null check skips it.
            IsPresentChanged?.Invoke(this);
        }
    }

    private SimpleInfo _AbsenceType;
    public SimpleInfo AbsenceType
    {
        get => _AbsenceType;
        set => SetField(ref _AbsenceType, value);
    }
}
