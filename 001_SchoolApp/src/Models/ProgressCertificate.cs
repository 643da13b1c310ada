/*
 * Models a pupil's progress certificate as one root object with four parts: a general part with
 * issue data and attendance counts, a progress-type part with a teacher comment, a discipline part
 * listing each subject with its marks and comments, and a pupil part with two pupil comments. Each
 * class derives from BaseEntityModel and writes its properties through SetField, except
 * ProgressCertificate.ID. No class computes or checks any value; marks and averages arrive as
 * ready-made strings and are stored as given.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class ProgressCertificate : BaseEntityModel
    {
        /// <summary>
        /// A plain auto-property, so it skips SetField unlike the four part properties below.
        /// </summary>
        public int ID { get; set; }

        private CertificateGeneralPart _CertificateGeneralPart;
        public CertificateGeneralPart CertificateGeneralPart
        {
            get => _CertificateGeneralPart;
            set => SetField(ref _CertificateGeneralPart, value);
        }

        private CertificateProgressTypePart _CertificateProgressTypePart;
        public CertificateProgressTypePart CertificateProgressTypePart
        {
            get => _CertificateProgressTypePart;
            set => SetField(ref _CertificateProgressTypePart, value);
        }

        private CertificateDisciplinePart _CertificateDisciplinePart;
        public CertificateDisciplinePart CertificateDisciplinePart
        {
            get => _CertificateDisciplinePart;
            set => SetField(ref _CertificateDisciplinePart, value);
        }

        private CertificatePupilPart _CertificatePupilPart;
        public CertificatePupilPart CertificatePupilPart
        {
            get => _CertificatePupilPart;
            set => SetField(ref _CertificatePupilPart, value);
        }
    }
    /// <summary>
    /// Header data for the certificate: its name, issue date, signed flag and three attendance
    /// counts.
    /// </summary>
    public class CertificateGeneralPart : BaseEntityModel
    {
        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }
        private DateTime _DateOfIssue;
        public DateTime DateOfIssue
        {
            get => _DateOfIssue;
            set => SetField(ref _DateOfIssue, value);
        }
        private bool _IsSigned;
        public bool IsSigned
        {
            get => _IsSigned;
            set => SetField(ref _IsSigned, value);
        }
        /// <summary>
        /// The three counts are independent ints; nothing here requires MissedDaysCount or
        /// LatenessCount to stay within DaysCount or above zero.
        /// </summary>
        private int _DaysCount;
        public int DaysCount
        {
            get => _DaysCount;
            set => SetField(ref _DaysCount, value);
        }
        private int _MissedDaysCount;
        public int MissedDaysCount
        {
            get => _MissedDaysCount;
            set => SetField(ref _MissedDaysCount, value);
        }
        private int _LatenessCount;
        public int LatenessCount
        {
            get => _LatenessCount;
            set => SetField(ref _LatenessCount, value);
        }
    }
    public class CertificateProgressTypePart : BaseEntityModel
    {
        /// <summary>
        /// One free-text teacher comment for the whole certificate, alongside the list of
        /// certificate-level progress types.
        /// </summary>
        private string _TeacherComment;
        public string TeacherComment
        {
            get => _TeacherComment;
            set => SetField(ref _TeacherComment, value);
        }
        private List<CertificateProgressType> _ProgressTypes;
        public List<CertificateProgressType> ProgressTypes
        {
            get => _ProgressTypes;
            set => SetField(ref _ProgressTypes, value);
        }
    }
    public class CertificateProgressType : BaseEntityModel
    {
        private int _ProgressTypeID;
        public int ProgressTypeID
        {
            get => _ProgressTypeID;
            set => SetField(ref _ProgressTypeID, value);
        }
        private string _ProgressTypeName;
        public string ProgressTypeName
        {
            get => _ProgressTypeName;
            set => SetField(ref _ProgressTypeName, value);
        }
        /// <summary>
        /// This certificate-level entry carries a description, which the discipline-level
        /// CertificateDisciplineProgressType does not.
        /// </summary>
        private string _ProgressTypeDescription;
        public string ProgressTypeDescription
        {
            get => _ProgressTypeDescription;
            set => SetField(ref _ProgressTypeDescription, value);
        }
        private string _ProgressTypeMark;
        public string ProgressTypeMark
        {
            get => _ProgressTypeMark;
            set => SetField(ref _ProgressTypeMark, value);
        }
    }
    public class CertificateDisciplinePart : BaseEntityModel
    {
        /// <summary>
        /// A flag stored next to the discipline list; nothing in this class reads it or changes the
        /// list based on it.
        /// </summary>
        private bool _SupportMarks;
        public bool SupportMarks
        {
            get => _SupportMarks;
            set => SetField(ref _SupportMarks, value);
        }
        private List<CertificateDiscipline> _CertificateDisciplines;
        public List<CertificateDiscipline> CertificateDisciplines
        {
            get => _CertificateDisciplines;
            set => SetField(ref _CertificateDisciplines, value);
        }
    }
    public class CertificateDiscipline : BaseEntityModel
    {
        private string _TeacherFullName;
        public string TeacherFullName
        {
            get => _TeacherFullName;
            set => SetField(ref _TeacherFullName, value);
        }
        private string _DisciplineName;
        public string DisciplineName
        {
            get => _DisciplineName;
            set => SetField(ref _DisciplineName, value);
        }
        /// <summary>
        /// Both averages are strings, so a value such as "4.5" or a non-numeric mark is kept
        /// exactly as received and no averaging happens here.
        /// </summary>
        private string _AverageMark;
        public string AverageMark
        {
            get => _AverageMark;
            set => SetField(ref _AverageMark, value);
        }
        private string _ClassAverageMark;
        public string ClassAverageMark
        {
            get => _ClassAverageMark;
            set => SetField(ref _ClassAverageMark, value);
        }
        /// <summary>
        /// Three fixed comment slots per discipline; an unused slot is simply left null or empty.
        /// </summary>
        private string _Comment1;
        public string Comment1
        {
            get => _Comment1;
            set => SetField(ref _Comment1, value);
        }
        private string _Comment2;
        public string Comment2
        {
            get => _Comment2;
            set => SetField(ref _Comment2, value);
        }
        private string _Comment3;
        public string Comment3
        {
            get => _Comment3;
            set => SetField(ref _Comment3, value);
        }
        private List<CertificateDisciplineProgressType> _CertificateDisciplineProgressTypes;
        public List<CertificateDisciplineProgressType> CertificateDisciplineProgressTypes
        {
            get => _CertificateDisciplineProgressTypes;
            set => SetField(ref _CertificateDisciplineProgressTypes, value);
        }
    }
    /// <summary>
    /// Shares ProgressTypeID and ProgressTypeName with CertificateProgressType, but nothing here
    /// matches these discipline entries to the certificate-level list.
    /// </summary>
    public class CertificateDisciplineProgressType : BaseEntityModel
    {
        private int _ProgressTypeID;
        public int ProgressTypeID
        {
            get => _ProgressTypeID;
            set => SetField(ref _ProgressTypeID, value);
        }
        private string _ProgressTypeName;
        public string ProgressTypeName
        {
            get => _ProgressTypeName;
            set => SetField(ref _ProgressTypeName, value);
        }
        private string _ProgressTypeMark;
        public string ProgressTypeMark
        {
            get => _ProgressTypeMark;
            set => SetField(ref _ProgressTypeMark, value);
        }
    }
    /// <summary>
    /// IsEditable is only a stored flag; this class does not stop PupilComment1 or PupilComment2
    /// from being set when it is false.
    /// </summary>
    public class CertificatePupilPart : BaseEntityModel
    {
        private bool _IsEditable;
        public bool IsEditable
        {
            get => _IsEditable;
            set => SetField(ref _IsEditable, value);
        }
        private string _PupilComment1;
        public string PupilComment1
        {
            get => _PupilComment1;
            set => SetField(ref _PupilComment1, value);
        }
        private string _PupilComment2;
        public string PupilComment2
        {
            get => _PupilComment2;
            set => SetField(ref _PupilComment2, value);
        }
    }
}
