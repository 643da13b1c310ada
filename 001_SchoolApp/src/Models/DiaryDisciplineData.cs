/*
 * Carries diary data for one date range, optionally tied to a school period: the available mark
 * types and the per-discipline diary entries. Only the two lists notify through SetField.
 */
using SchoolApp.Base.Controls;
using SchoolApp.Base.ViewModels;
using System;
using System.Collections.Generic;

namespace SchoolApp.Models;

public class DiaryDisciplineData : BaseEntityModel {
	private  List<MarkType> _MarkTypes;
	private List<DiaryDiscipline> _DiaryDisciplineList;

    /// <summary>
    /// These three are plain auto-properties, so assigning them skips SetField. A null
    /// SchoolPeriodID means no period is set.
    /// </summary>
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int? SchoolPeriodID { get; set; }
    public List<MarkType> MarkTypes {
        get => _MarkTypes;
        set => this.SetField(ref _MarkTypes, value);
    }
    public List<DiaryDiscipline> DiaryDisciplineList {
        get => _DiaryDisciplineList;
        set => this.SetField(ref _DiaryDisciplineList, value);
    }
}
