/*
 * Builds the progress certificate screen in code as four tabs, each shown according to its bound
 * certificate part. Pupil comments are editable only when IsEditable is true, and are saved
 * through SaveCommand.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.Controls.Input;
using SchoolApp.Base.Page;
using SchoolApp.Resx;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.TabView;

namespace SchoolApp.Pages.PupilReport;

public partial class ProgressCertificatePage : BasePage
{
    private ProgressCertificatePage ProgressCertificatePageName;
    private SfTabView mainTabView;

    public ProgressCertificatePage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Resource keys are looked up in the page's resources first, then in the application's. A
    /// missing key throws KeyNotFoundException, so the page fails to construct.
    /// </summary>
    [MemberNotNull(nameof(ProgressCertificatePageName))]
    [MemberNotNull(nameof(mainTabView))]
    private void InitializeComponent()
    {
        object StaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current is not null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        var nameScope = Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new Microsoft.Maui.Controls.Internals.NameScope();
        Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("ProgressCertificatePageName", this);
        if (StyleId is null) StyleId = "ProgressCertificatePageName";

        var tabView = new SfTabView();
        nameScope.RegisterName("mainTabView", tabView);
        if (tabView.StyleId is null) tabView.StyleId = "mainTabView";

        ProgressCertificatePageName = this;
        mainTabView = tabView;

        #region Header Properties
        SetValue(BasePage.PageHeaderImageSourceProperty, StaticResource("TopBarImage"));
        SetBinding(BasePage.IsBusyProperty, new Binding("IsBusy"));
        SetValue(BasePage.PageHeaderProperty, ResourceStrings.ProgressCertificate);
        #endregion

        tabView.SetValue(SfTabView.TabWidthModeProperty, TabWidthMode.SizeToContent);
        tabView.SetValue(SfTabView.IndicatorBackgroundProperty, StaticResource("Primary100Color"));
        tabView.SetValue(SfTabView.IndicatorWidthModeProperty, IndicatorWidthMode.Fit);

        var generalTab = new SfTabItem();
        generalTab.SetValue(SfTabItem.HeaderProperty, ResourceStrings.General);
        generalTab.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProgressCertificate.CertificateGeneralPart", converter: (IValueConverter)StaticResource("AvailabilityToBool")));

        var generalGrid = new Grid();
        generalGrid.SetValue(Grid.RowSpacingProperty, 8.0);
        generalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        generalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        generalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        generalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        generalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        generalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var nameEntry = new EntryView();
        nameEntry.SetValue(Grid.RowProperty, 0);
        nameEntry.SetValue(EntryView.TitleProperty, ResourceStrings.Name);
        nameEntry.SetBinding(EntryView.TextProperty, new Binding("ProgressCertificate.CertificateGeneralPart.Name"));
        nameEntry.SetValue(EntryView.IsEnabledProperty, false);
        nameEntry.SetValue(View.MarginProperty, new Thickness(16.0, 8.0, 16.0, 0.0));
        generalGrid.Children.Add(nameEntry);

        var dateOfIssueView = new DateView();
        dateOfIssueView.SetValue(Grid.RowProperty, 2);
        dateOfIssueView.SetValue(DateView.TitleProperty, ResourceStrings.DateOfIssue);
        dateOfIssueView.SetBinding(DateView.DateProperty, new Binding("ProgressCertificate.CertificateGeneralPart.DateOfIssue"));
        dateOfIssueView.SetValue(VisualElement.IsEnabledProperty, false);
        dateOfIssueView.SetValue(View.MarginProperty, new Thickness(16.0, 0.0));
        generalGrid.Children.Add(dateOfIssueView);

        var daysEntry = new EntryView();
        daysEntry.SetValue(Grid.RowProperty, 3);
        daysEntry.SetValue(EntryView.TitleProperty, ResourceStrings.DaysInThePeriod);
        daysEntry.SetBinding(EntryView.TextProperty, new Binding("ProgressCertificate.CertificateGeneralPart.DaysCount"));
        daysEntry.SetValue(EntryView.IsEnabledProperty, false);
        daysEntry.SetValue(View.MarginProperty, new Thickness(16.0, 0.0));
        generalGrid.Children.Add(daysEntry);

        var missedDaysEntry = new EntryView();
        missedDaysEntry.SetValue(Grid.RowProperty, 4);
        missedDaysEntry.SetValue(EntryView.TitleProperty, ResourceStrings.NumberOfMissedDays);
        missedDaysEntry.SetBinding(EntryView.TextProperty, new Binding("ProgressCertificate.CertificateGeneralPart.MissedDaysCount"));
        missedDaysEntry.SetValue(EntryView.IsEnabledProperty, false);
        missedDaysEntry.SetValue(View.MarginProperty, new Thickness(16.0, 0.0));
        generalGrid.Children.Add(missedDaysEntry);

        var latenessEntry = new EntryView();
        latenessEntry.SetValue(Grid.RowProperty, 5);
        latenessEntry.SetValue(EntryView.TitleProperty, ResourceStrings.NumberOfDelays);
        latenessEntry.SetBinding(EntryView.TextProperty, new Binding("ProgressCertificate.CertificateGeneralPart.LatenessCount"));
        latenessEntry.SetValue(EntryView.IsEnabledProperty, false);
        latenessEntry.SetValue(View.MarginProperty, new Thickness(16.0, 0.0));
        generalGrid.Children.Add(latenessEntry);

        generalTab.SetValue(ContentView.ContentProperty, generalGrid);
        tabView.Items.Add(generalTab);

        var skillsTab = new SfTabItem();
        skillsTab.SetValue(SfTabItem.HeaderProperty, ResourceStrings.SkillsAndAbilities);
        skillsTab.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProgressCertificate.CertificateProgressTypePart", converter: (IValueConverter)StaticResource("AvailabilityToBool")));

        var progressTypesList = new SfListView();
        progressTypesList.SetBinding(SfListView.ItemsSourceProperty, new Binding("ProgressCertificate.CertificateProgressTypePart.ProgressTypes"));
        progressTypesList.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.DynamicHeight);
        progressTypesList.SetValue(SfListView.SelectionModeProperty, Syncfusion.Maui.ListView.SelectionMode.Multiple);
        progressTypesList.SetValue(SfListView.SelectionBackgroundProperty, Brush.Transparent);
        progressTypesList.SetValue(SfListView.HeaderTemplateProperty, new DataTemplate(LoadProgressTypeHeaderTemplate));
        progressTypesList.SetValue(SfListView.ItemTemplateProperty, CreateProgressTypeTemplate());
        progressTypesList.SetValue(SfListView.FooterTemplateProperty, new DataTemplate(LoadProgressTypeFooterTemplate));

        skillsTab.SetValue(ContentView.ContentProperty, progressTypesList);
        tabView.Items.Add(skillsTab);

        var disciplinesTab = new SfTabItem();
        disciplinesTab.SetValue(SfTabItem.HeaderProperty, ResourceStrings.Disciplines);
        disciplinesTab.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProgressCertificate.CertificateDisciplinePart", converter: (IValueConverter)StaticResource("AvailabilityToBool")));

        var disciplinesList = new SfListView();
        disciplinesList.SetBinding(SfListView.ItemsSourceProperty, new Binding("ProgressCertificate.CertificateDisciplinePart.CertificateDisciplines"));
        disciplinesList.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.DynamicHeight);
        disciplinesList.SetValue(SfListView.SelectionModeProperty, Syncfusion.Maui.ListView.SelectionMode.Multiple);
        disciplinesList.SetValue(SfListView.SelectionBackgroundProperty, Brush.Transparent);
        disciplinesList.SetValue(SfListView.ItemTemplateProperty, new DataTemplate(LoadDisciplineTemplate));

        disciplinesTab.SetValue(ContentView.ContentProperty, disciplinesList);
        tabView.Items.Add(disciplinesTab);

        var pupilCommentsTab = new SfTabItem();
        pupilCommentsTab.SetValue(SfTabItem.HeaderProperty, ResourceStrings.PupilComments);
        pupilCommentsTab.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProgressCertificate.CertificatePupilPart", converter: (IValueConverter)StaticResource("AvailabilityToBool")));

        var pupilGrid = new Grid();
        pupilGrid.SetValue(Grid.RowSpacingProperty, 8.0);
        pupilGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        pupilGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        pupilGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

        var achievementsEditor = new EditorView();
        achievementsEditor.SetValue(Grid.RowProperty, 0);
        achievementsEditor.SetValue(EditorView.TitleProperty, ResourceStrings.MyAchievements);
        achievementsEditor.SetBinding(EditorView.TextProperty, new Binding("ProgressCertificate.CertificatePupilPart.PupilComment1"));
        achievementsEditor.SetBinding(EditorView.IsEnabledProperty, new Binding("ProgressCertificate.CertificatePupilPart.IsEditable"));
        achievementsEditor.SetValue(View.MarginProperty, new Thickness(16.0, 8.0, 16.0, 0.0));
        pupilGrid.Children.Add(achievementsEditor);

        var learningGoalEditor = new EditorView();
        learningGoalEditor.SetValue(Grid.RowProperty, 1);
        learningGoalEditor.SetValue(EditorView.TitleProperty, ResourceStrings.MyLearningGoal);
        learningGoalEditor.SetBinding(EditorView.TextProperty, new Binding("ProgressCertificate.CertificatePupilPart.PupilComment2"));
        learningGoalEditor.SetBinding(EditorView.IsEnabledProperty, new Binding("ProgressCertificate.CertificatePupilPart.IsEditable"));
        learningGoalEditor.SetValue(View.MarginProperty, new Thickness(16.0, 0.0));
        pupilGrid.Children.Add(learningGoalEditor);

        var saveButton = new TextButton();
        saveButton.SetValue(Grid.RowProperty, 2);
        saveButton.SetBinding(BaseButton.CommandProperty, new Binding("SaveCommand"));
        saveButton.SetValue(VisualElement.StyleProperty, StaticResource("TextButtonStyle"));
        saveButton.SetValue(BaseButton.BorderWidthProperty, 0);
        saveButton.SetValue(BaseButton.TextProperty, ResourceStrings.Save);
        saveButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
        saveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProgressCertificate.CertificatePupilPart.IsEditable"));
        pupilGrid.Children.Add(saveButton);

        pupilCommentsTab.SetValue(ContentView.ContentProperty, pupilGrid);
        tabView.Items.Add(pupilCommentsTab);

        InnerContent = tabView;
    }
}
