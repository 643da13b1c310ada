/*
 * Holds one test entry for a pupil: its day, time, discipline, name, description, extra info,
 * completion flag, colour and status, plus a command for opening it. Most display fields are
 * stored in a private backing field and assigned through SetField, while the two IDs, Status and
 * OpenTestCommand are plain auto-properties.
 */
using System;
using System.Windows.Input;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class PupilTest : BaseEntityModel
    {
        #region Properties

        /// <summary>
        /// The IDs, and further down Status and OpenTestCommand, skip SetField, so assigning them
        /// does not go through the base class's setter path.
        /// </summary>
        public int TestID { get; set; }
        public int TestPupilID { get; set; }
        public DateTime Day { get { return _Day; } set { SetField(ref _Day, value); } }
        DateTime _Day;

        public string Time { get { return _Time; } set { SetField(ref _Time, value); } }
        string _Time;

        public string DisciplineName { get { return _DisciplineName; } set { SetField(ref _DisciplineName, value); } }
        string _DisciplineName;

        public string TestName { get { return _TestName; } set { SetField(ref _TestName, value); } }
        string _TestName;

        public string TestDescription { get { return _TestDescription; } set { SetField(ref _TestDescription, value); } }
        string _TestDescription;

        public string AdditionalInfo { get { return _AdditionalInfo; } set { SetField(ref _AdditionalInfo, value); } }
        string _AdditionalInfo;

        public bool IsCompleted { get { return _IsCompleted; } set { SetField(ref _IsCompleted, value); } }
        bool _IsCompleted;

        public string TestColor { get { return _TestColor; } set { SetField(ref _TestColor, value); } }
        string _TestColor;

        public bool IsClass { get { return _IsClass; } set { SetField(ref _IsClass, value); } }
        bool _IsClass;

        public LessonTestStatus Status { get; set; }

        /// <summary>
        /// Nothing here assigns this command, so whoever builds the entry must set it.
        /// </summary>
        public ICommand OpenTestCommand { get; set; }
        #endregion
    }
}
