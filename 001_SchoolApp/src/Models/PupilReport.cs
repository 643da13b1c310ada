/*
 * Holds one pupil report: caption, pupil name, summary text, an edit permission flag and its
 * attachments, each stored through SetField.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models;

public class PupilReport : BaseEntityModel
{
    /// <summary>
    /// A public field rather than a property, so unlike the other members it never passes through
    /// SetField.
    /// </summary>
    public int ID;

    private string _Caption;
    public string Caption
    {
        get => _Caption;
        set => SetField(ref _Caption, value);
    }

    private string _FullName;
    public string FullName
    {
        get => _FullName;
        set => SetField(ref _FullName, value);
    }

    private string _Summary;
    public string Summary
    {
        get => _Summary;
        set => SetField(ref _Summary, value);
    }

    private bool _IsEditAllowed;
    public bool IsEditAllowed
    {
        get => _IsEditAllowed;
        set => SetField(ref _IsEditAllowed, value);
    }

    private AttachmentsModel _Attachments;
    public AttachmentsModel Attachments
    {
        get => _Attachments;
        set => SetField(ref _Attachments, value);
    }
}
