/*
 * Shows one progress certificate and lets the comments in its pupil part be saved. Init takes the
 * certificate ID and sizes the mark column. Each time the view appears, ViewIsAppearing fetches
 * the certificate through the report service and rebuilds ProgressCertificate from new model
 * objects, one part at a time. OnSave reads the two pupil comments back from that rebuilt object,
 * so it sends nothing until a fetch has filled ProgressCertificate with a pupil part.
 */
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Services;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.PupilReport;

public class ProgressCertificateViewModel: BasePageModel
{
    /// <summary>
    /// Init writes this and ViewIsAppearing reads it, so Init must run before the view appears.
    /// </summary>
    public int _certificateId;
    public override void Init(object initData = null)
    {
        base.Init(initData);
        // initData must be a boxed int; a null or any other type makes this cast throw.
        _certificateId = (int) initData;
        // Measures the sample text "10.99" in the bold font, and MarkWidth becomes that width plus
        // 8, so a measured width of 30 gives 38.
        var measure = ServiceHelper.GetService<ITextMeterService>().MeasureTextSize("10.99", App.ScreenWidth, 14, "BoldFontFamily");
        MarkWidth = measure.Width + 8;
    }
        private ProgressCertificate _ProgressCertificate;

    public ProgressCertificate ProgressCertificate
    {
        get => _ProgressCertificate;
        set
        {
            _ProgressCertificate = value;
            RaisePropertyChanged(nameof(ProgressCertificate));
        }
    }

    private double _MarkWidth;
    public double MarkWidth
    {
        get { return _MarkWidth; }
        set { _MarkWidth = value; RaisePropertyChanged(nameof(MarkWidth)); }
    }

    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        // If the callback gets null, the current ProgressCertificate is kept; otherwise a new
        // object replaces it, and any comments edited on the old object are lost.
        await ServiceHelper.GetService<IPupilReportService>().GetProgressCertificate(_certificateId,certificate =>
        {
            if (certificate != null)
            {
                // The setter raises the change here, before any part is attached to the new
                // object.
                ProgressCertificate = new ProgressCertificate
                {
                    ID = certificate.ID
                };
                var part = certificate.CertificateGeneralPart;
                // A part missing from the response stays null on the copy, and the other parts are
                // still copied.
                if (part != null)
                {
                    ProgressCertificate.CertificateGeneralPart = new CertificateGeneralPart
                    {
                        Name = part.Name,
                        DateOfIssue= part.DateOfIssue,
                        IsSigned= part.IsSigned,
                        DaysCount= part.DaysCount,
                        LatenessCount= part.LatenessCount,
                        MissedDaysCount= part.MissedDaysCount,
                    };
                }
                var typePart = certificate.CertificateProgressTypePart;
                if (typePart != null)
                {
                    ProgressCertificate.CertificateProgressTypePart = new CertificateProgressTypePart
                    {
                        TeacherComment = typePart.TeacherComment
                    };
                    // A null or empty list is skipped, so ProgressTypes keeps whatever value a new
                    // CertificateProgressTypePart starts with.
                    if (typePart.ProgressTypes != null && typePart.ProgressTypes.Any())
                    {
                        ProgressCertificate.CertificateProgressTypePart.ProgressTypes = typePart.ProgressTypes.Select(x => new CertificateProgressType
                        {
                            ProgressTypeID = x.ProgressTypeID,
                            ProgressTypeName = x.ProgressTypeName,
                            ProgressTypeDescription = x.ProgressTypeDescription,
                            ProgressTypeMark = x.ProgressTypeMark
                        }).ToList();
                    }
                }
                var disciplinePart = certificate.CertificateDisciplinePart;
                if (disciplinePart != null)
                {
                    ProgressCertificate.CertificateDisciplinePart = new CertificateDisciplinePart()
                    {
                        SupportMarks = disciplinePart.SupportMarks,
                    };
                    // Same rule as for progress types: each discipline is copied, and a null inner
                    // progress-type list stays null through the ?. chain while an empty one
                    // becomes an empty list.
                    if (disciplinePart.CertificateDisciplines != null && disciplinePart.CertificateDisciplines.Any())
                    {
                        ProgressCertificate.CertificateDisciplinePart.CertificateDisciplines = disciplinePart.CertificateDisciplines.Select(x => new CertificateDiscipline
                        {
                            TeacherFullName = x.TeacherFullName,
                            DisciplineName = x.DisciplineName,
                            AverageMark = x.AverageMark,
                            ClassAverageMark=x.ClassAverageMark,
                            Comment1=x.Comment1,
                            Comment2=x.Comment2,
                            Comment3=x.Comment3,
                            CertificateDisciplineProgressTypes=x.CertificateDisciplineProgressTypes?.Select(y=> new CertificateDisciplineProgressType
                            {
                                ProgressTypeID=y.ProgressTypeID,
                                ProgressTypeName=y.ProgressTypeName,
                                ProgressTypeMark=y.ProgressTypeMark
                            })?.ToList()
                        }).ToList();
                    }
                }
                var pupilPart = certificate.CertificatePupilPart;
                if (pupilPart != null)
                {
                    ProgressCertificate.CertificatePupilPart = new CertificatePupilPart
                    {
                        IsEditable=pupilPart.IsEditable,
                        PupilComment1=pupilPart.PupilComment1,
                        PupilComment2=pupilPart.PupilComment2
                    };
                }
            }
        });
    }

    protected override async void OnSave()
    {
        // Nothing is sent before ViewIsAppearing fills ProgressCertificate.
        // With no pupil part nothing is sent.
        if (ProgressCertificate?.CertificatePupilPart != null)
        {
            // The busy state lasts until the save call and any alert have finished, because the
            // using block spans both awaits.
            using (new BusyViewModelHelper())
            {
                var saveModel = new CertificatePupilPartSaveModel
                {
                    CertificateID = ProgressCertificate.ID,
                    Comment1 = ProgressCertificate.CertificatePupilPart.PupilComment1,
                    Comment2 = ProgressCertificate.CertificatePupilPart.PupilComment2
                };
                var result = await ServiceHelper.GetService<IPupilReportService>().SaveCertificatePupilComments(saveModel);
                // A null result and a false Content are both treated as failure; on success
                // nothing else changes locally.
                if (result == null || !result.Content)
                {
                    await DisplayAlert(ResourceStrings.FailedToSave);
                }
            }
        }
    }
}
