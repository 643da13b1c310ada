/*
 * Carries a pupil's points: school periods, points per lesson, and point types. Each type has a
 * step, a range and the pupil's points with comments. PupilPointSaveModel sends back one point for
 * one pupil and one point type.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class PupilPointData
    {
        /// <summary>
        /// Starts all three lists empty, so a new instance can be read or appended to without null
        /// checks.
        /// </summary>
        public PupilPointData()
        {
            SchoolPeriodList = new List<SchoolPeriodModel>();
            LessonPupilPointList = new List<PupilPointModel>();
            TypePointList = new List<TypePointModel>();
        }

        public List<SchoolPeriodModel> SchoolPeriodList { get; set; }
        public List<PupilPointModel> LessonPupilPointList { get; set; }
        public List<TypePointModel> TypePointList { get; set; }
    }

    public class PupilPointModel
    {
        public decimal Point { get; set; }
        public DateTime Date { get; set; }
    }

    public class TypePupilPointModel : PupilPointModel
    {
        public string Comment { get; set; }
    }

    public class TypePointModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IncludeInSum { get; set; }
        public decimal Step { get; set; }
        public decimal Min { get; set; }
        public decimal Max { get; set; }
        public List<TypePupilPointModel> TypePupilPointList { get; set; }
    }

    public class PupilPointSaveModel
    {
        public decimal Point { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Date is marked Obsolete in favour of DateString, which is a plain string; both
        /// properties remain settable.
        /// </summary>
        [Obsolete("08/02/2024")]
        public DateTime Date { get; set; }
        public string DateString { get; set; }
        public int PointTypeID { get; set; }
        public int PupilID { get; set; }
    }
}
