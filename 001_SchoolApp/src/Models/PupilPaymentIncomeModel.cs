/*
 * Income entry of a pupil's payments; its constructor fixes the type tag to Income, and it adds a
 * comment with an approved flag.
 */
using SchoolApp.Shared.Models;

namespace SchoolApp.Models;

public class PupilPaymentIncomeModel : PupilPaymentBaseModel
{
    public PupilPaymentIncomeModel()
    {
        PupilPaymentType = PupilPaymentType.Income;
    }

    private string _Comment;
    public string Comment
    {
        get => _Comment;
        set => SetField(ref _Comment, value);
    }

    private bool _CommentApproved;
    public bool CommentApproved
    {
        get => _CommentApproved;
        set => SetField(ref _CommentApproved, value);
    }
}
