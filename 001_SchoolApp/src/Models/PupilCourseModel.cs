using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace SchoolApp.Models
{
    /// <summary>
    /// A pupil's class course in the course list, with its three progress charts: the initial
    /// plan, what was passed by each date and the individual plan.
    /// </summary>
    public class PupilCourseModel : Base.ViewModels.BaseEntityModel
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string DisciplineName { get; set; }

        public string TeacherFullName { get; set; }

        /// <summary>
        /// False when the school settings turn the course charts off.
        /// </summary>
        public bool ShowChart { get; set; }

        public PupilChart IdealPupilChart { get; set; }

        public PupilChart CurrentPupilChart { get; set; }

        public PupilChart FuturePupilChart { get; set; }
    }

    /// <summary>
    /// One chart series in one colour.
    /// </summary>
    public class PupilChart
    {
        public Color Color { get; set; }

        public List<PupilChartPoint> Points { get; set; }
    }

    /// <summary>
    /// One point of a chart series with the tooltip shown for it.
    /// </summary>
    public class PupilChartPoint
    {
        public string ToolTip { get; set; }

        public double ToolTipWidth { get; set; }

        public Color Color { get; set; }

        public DateTime XValue { get; set; }

        public double YValue { get; set; }
    }
}
