/*
 * Describes a day of tests for a teacher: the date, a time string, a discipline name, a flag for
 * whether date and time are filled in, and the TeacherTestItem entries under it. Each setter hands
 * its new value and its own property name to SetField from BaseEntityModel.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models
{
    public class TeacherTest : BaseEntityModel
    {
        private DateTime _Day;
        public DateTime Day
        {
            get { return _Day; }
            set { SetField(ref _Day, value, nameof(Day)); }
        }

        private string _Time;
        public string Time
        {
            get { return _Time; }
            set { SetField(ref _Time, value, nameof(Time)); }
        }

        private string _DisciplineName;
        public string DisciplineName
        {
            get { return _DisciplineName; }
            set { SetField(ref _DisciplineName, value, nameof(DisciplineName)); }
        }

        private bool _HasDateAndTime;
        public bool HasDateAndTime
        {
            get { return _HasDateAndTime; }
            set { SetField(ref _HasDateAndTime, value, nameof(HasDateAndTime)); }
        }

        /// <summary>
        /// Assigning a new list goes through SetField, but adding to or removing from the current
        /// list does not.
        /// </summary>
        private List<TeacherTestItem> _Tests;
        public List<TeacherTestItem> Tests
        {
            get { return _Tests; }
            set { SetField(ref _Tests, value, nameof(Tests)); }
        }
    }
}
