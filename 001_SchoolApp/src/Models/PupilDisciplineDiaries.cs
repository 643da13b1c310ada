/*
 * Models a pupil's diary per discipline: single dated entries with a mark, topic, homework and
 * comment, grouped into a period with an average mark and presence. Each period exposes two
 * commands that open popups. One shows its marks together with the mark types, and the other shows
 * its missed lessons. Each command checks that its list has items before navigating.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Popups;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.Diaries;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Models;
/// <summary>
/// One dated diary entry. The same type also fills MissedLessons in a period, where only some of
/// its fields may be used.
/// </summary>
public class PupilDisciplineDiaryMark : BaseEntityModel {
    private DateTime? _Day;
    private string _Mark;
    private string _MaximumMark;
    private string _MarkName;
    private Color _MarkColor;
    private string _Topic;
    private string _Homework;
    private string _Comment;
    private List<string> _ClassCharacteristics;

    /// <summary>
    /// Plain auto-property, unlike the others here, so it does not notify through SetField.
    /// </summary>
    public int MarkTypeID { get; set; }
    public DateTime? Day {
        get => _Day;
        set => this.SetField(ref _Day, value);
    }
    public string Mark {
        get => _Mark;
        set => this.SetField(ref _Mark, value);
    }
    public string MaximumMark {
        get => _MaximumMark;
        set => this.SetField(ref _MaximumMark, value);
    }
    public string MarkName {
        get => _MarkName;
        set => this.SetField(ref _MarkName, value);
    }
    public Color MarkColor {
        get => _MarkColor;
        set => this.SetField(ref _MarkColor, value);
    }
    public string Topic {
        get => _Topic;
        set => this.SetField(ref _Topic, value);
    }
    public string Homework {
        get => _Homework;
        set => this.SetField(ref _Homework, value);
    }
    public string Comment {
        get => _Comment;
        set => this.SetField(ref _Comment, value);
    }
    public List<string> ClassCharacteristics {
        get => _ClassCharacteristics;
        set => this.SetField(ref _ClassCharacteristics, value);
    }
}

/// <summary>
/// One discipline's results over a period. Its two entry lists drive the commands below.
/// </summary>
public class PupilDisciplineDiaryPeriod : BaseEntityModel {
    private int _DisciplineId;
    private string _DisciplineName;
    private string _AverageMark;
    private string _Presence;
    private double _PresenceProgress;
    private List<PupilDisciplineDiaryMark> _Marks;
    private List<PupilDisciplineDiaryMark> _MissedLessons;

    public int DisciplineId {
        get => _DisciplineId;
        set => this.SetField(ref _DisciplineId, value);
    }
    public string DisciplineName {
        get => _DisciplineName;
        set => this.SetField(ref _DisciplineName, value);
    }
    public string AverageMark {
        get => _AverageMark;
        set => this.SetField(ref _AverageMark, value);
    }
    public string Presence {
        get => _Presence;
        set => this.SetField(ref _Presence, value);
    }
    public double PresenceProgress {
        get => _PresenceProgress;
        set => this.SetField(ref _PresenceProgress, value);
    }
    /// <summary>
    /// Not bound through SetField. It is passed with Marks to PupilMarkViewModel when the marks
    /// popup opens.
    /// </summary>
    public List<MarkTypeModel> MarkTypes { get; set; }
    public List<PupilDisciplineDiaryMark> Marks {
        get => _Marks;
        set => this.SetField(ref _Marks, value);
    }
    /// <summary>
    /// A new Command is built on each read of the property. The check on Any() means an empty Marks
    /// list opens nothing.
    /// </summary>
    public System.Windows.Input.ICommand ShowMarksCommand => new Command(async () => {
        if (Marks.Any())
            await PopupPageNavigation.NavigateAsync(new PupilMarkPopupPage(new PupilMarkViewModel(Marks, MarkTypes)));
    });

    public List<PupilDisciplineDiaryMark> MissedLessons {
        get => _MissedLessons;
        set => this.SetField(ref _MissedLessons, value);
    }
    /// <summary>
    /// Works like ShowMarksCommand, but only MissedLessons reach the popup's view model. An empty
    /// list opens nothing.
    /// </summary>
    public System.Windows.Input.ICommand ShowPresenceCommand => new Command(async () => {
        if (MissedLessons.Any())
            await PopupPageNavigation.NavigateAsync(new PupilMissedLessonsPopupPage(new PupilMissedLessonsViewModel(MissedLessons)));
    });
}
