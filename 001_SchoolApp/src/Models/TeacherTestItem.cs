/*
 * Holds one test under a TeacherTest: its name, extra text, a color string, a status, a class
 * flag, a command to open the test and the IDs of the pupils it covers.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Windows.Input;

namespace SchoolApp.Models
{
    public class TeacherTestItem : BaseEntityModel
    {
        /// <summary>
        /// TestID, Status, OpenTestCommand and TestPupilIDs are plain auto-properties, so assigning
        /// them makes no SetField call, unlike the other members.
        /// </summary>
        public int TestID { get; set; }

        private string _TestName;
        public string TestName
        {
            get { return _TestName; }
            set { SetField(ref _TestName, value, nameof(TestName)); }
        }

        private string _AdditionalInfo;
        public string AdditionalInfo
        {
            get { return _AdditionalInfo; }
            set { SetField(ref _AdditionalInfo, value, nameof(AdditionalInfo)); }
        }

        private string _TestColor;
        public string TestColor
        {
            get { return _TestColor; }
            set { SetField(ref _TestColor, value, nameof(TestColor)); }
        }

        public LessonTestStatus Status { get; set; }

        private bool _IsClass;
        public bool IsClass
        {
            get { return _IsClass; }
            set { SetField(ref _IsClass, value, nameof(IsClass)); }
        }



        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public ICommand OpenTestCommand { get; set; }

        public List<int> TestPupilIDs { get; set; }
    }
}
