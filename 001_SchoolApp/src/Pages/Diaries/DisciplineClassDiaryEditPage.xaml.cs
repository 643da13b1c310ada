/*
 * Builds a scrollable grid for entering a class's marks: one row per pupil and one column per mark
 * type, refilled whenever the view model reports a new filtered set. A mark cell checks whether
 * the lesson's date may still be edited. If it may, it opens a popup chosen by the mark's type.
 * The popup's result comes back through one of the applySelectedResult overloads, which read the
 * cell that ChangeMark stored in the selected* fields. When mark comments are enabled, each cell
 * gets a comment icon that opens a text editor and sends the edited comment to the view model.
 */
using Acr.UserDialogs;
using SchoolApp.Base.Behaviours;
using SchoolApp.Base.Controls;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Session;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.ViewModels.Diaries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SchoolApp.Pages.Diaries;

public partial class DisciplineClassDiaryEditPage : SchoolApp.Base.Page.BasePage
{
    const string EMPTY_MARK = "...";
    const string EMPTY_COMMENT_COLOR = "#5d9cec";
    /// <summary>
    /// Read once in the constructor and never updated, so a change to the school setting takes
    /// effect only on a new page instance.
    /// </summary>
    readonly bool ShowMarkComment;

    double size;
    double margin;
    /// <summary>
    /// The selected* fields hold the cell that ChangeMark last opened, so the popup callbacks know
    /// which label, comment icon, mark and pupil to update; every tap on a cell overwrites them.
    /// </summary>
    Label selectedLabel;
    Label selectedLabelComment;
    PupilDiaryMark selectedMark;
    int selectedPupilID;

    DisciplineClassDiaryEditViewModel ViewModel => BindingContext as DisciplineClassDiaryEditViewModel;

    public DisciplineClassDiaryEditPage()
    {
        InitializeComponent();

        // Sizes scale with screen width; for a 400-unit screen size is 10, margin about 26.7, the
        // header 60 high with padding 20 on the left and 120 on the right.
        size = App.ScreenWidth / 40;
        margin = App.ScreenWidth / 15;
        GridHeader.HeightRequest = App.ScreenWidth * 3 / 20;
        GridHeader.Padding = new Thickness(App.ScreenWidth / 20, 0, App.ScreenWidth * 6 / 20, 0);
        var service = ServiceHelper.GetService<ISession>();
        // Each null-conditional step turns a missing school or settings level into false, so
        // comments stay hidden unless the setting is explicitly true.
        ShowMarkComment = service.School?.SchoolSettings?.EducationSettings?.ShowMarkComment == true;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (BindingContext is DisciplineClassDiaryEditViewModel session)
        {
            // The pupil settings are awaited before OnItemsFiltered is hooked up, so a filter
            // result that arrives earlier does not trigger a render.
            await session.InitPupilSettings();
            session.OnItemsFiltered = OnItemsFiltered;

            if (ViewModel.FilteredMarkTypes != null) // Вже прийшли дані - це трапляється при переході по тижнях
                OnItemsFiltered();
        }
    }

    void OnItemsFiltered()
    {
        // The callback can be raised off the UI thread, so all view work is marshalled to the main
        // thread; each call clears MarksLayout and rebuilds the whole grid.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            MarksLayout.Children.Clear();

            // Column 0 and row 0 are auto-sized for pupil names and mark-type headers, so every
            // data cell is placed at (col + 1, row + 1).
            Grid grid = new Grid()
            {
                ColumnSpacing = margin / 4,
                RowSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) }
                }
            };

            foreach (var item in ViewModel.FilteredMarkTypes)
            {
                // Each mark-type column is size*8 wide with comments and size*5 without; with size
                // 10 that is 80 or 50 units, wide enough for the comment icon beside the size*5
                // cell.
                var viewRowsNumber = ShowMarkComment ? size * 8 : size * 5;
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(viewRowsNumber, GridUnitType.Absolute) });
            }

            foreach (var item in ViewModel.FilteredItems)
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });

            for (int col = 0; col < ViewModel.FilteredMarkTypes.Count; col++)
            {
                MarkType markType = ViewModel.FilteredMarkTypes[col];
                grid.Add(new Label()
                {
                    Text = markType.Name,
                    FontSize = 8,
                    TextColor = Color.FromArgb(markType.Color),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                }, col + 1, 0);
            }

            for (int row = 0; row < ViewModel.FilteredItems.Count; row++)
            {
                PupilDiaryEdit pupil = ViewModel.FilteredItems[row];
                // A pupil with no photo record gets a null full name and null URLs passed to
                // GetAvatar.
                var pupilPhoto = ViewModel.PupilPhoto?.FirstOrDefault(p => p.ID == pupil.PupilId);

                string pupilName = ViewModel.ShowPupilNumbering ? $"{row + 1}. {pupil.FullName}" : pupil.FullName;
                // The display name carries the 1-based row number when numbering is on, for
                // example "3. " before the full name of the third row.
                var Avatar = Models.Avatar.GetAvatar(pupilPhoto != null ? pupil.FullName : null, pupilPhoto?.Photo?.PreviewStorageURL, pupilPhoto?.Photo?.StorageURL, pupilName);

                if (!ViewModel.ShowPupilPhoto)
                    Avatar = Avatar.HidePhoto();

                var pv = new Base.Controls.PersonView.PersonView()
                {
                    Avatar = Avatar,
                    FontSize = 12,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Microsoft.Maui.Thickness(0, 0, 0, 4)
                };
                grid.Add(pv, 0, row + 1);

                // Marks are matched to FilteredMarkTypes by position, so each pupil's mark list
                // must follow the same order and be no longer than that list.
                for (int col = 0; col < pupil.PupilDiaryMarkList.Count; col++)
                {
                    PupilDiaryMark mark = pupil.PupilDiaryMarkList[col];
                    var markType = ViewModel.FilteredMarkTypes[col];
                    // An empty mark shows EMPTY_MARK; IsMarkEmpty then returns false for it, so
                    // the comment icon starts hidden until the cell has a real value.
                    var markText = string.IsNullOrEmpty(mark.MarkValue) ? EMPTY_MARK : mark.MarkValue;

                    // Declared inside the loop, so each tap handler below captures its own cell's
                    // label, mark and pupil rather than the last ones created.
                    Label labelComment = null;

                    if (ShowMarkComment)
                    {
                        labelComment = new Label()
                        {
                            Text = "\uF303",
                            FontFamily = "FASolidFontFamily",
                            FontSize = 12,
                            TextColor = GetCommentColor(mark.Comment),
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            IsVisible = IsMarkEmpty(markText)
                        };

                        var tapGesture = new TapGestureRecognizer();
                        tapGesture.Tapped += (object sender, TappedEventArgs e) =>
                        {
                            ChangeComment(labelComment, mark, pupil.PupilId);
                        };
                        labelComment.GestureRecognizers.Add(tapGesture);
                    }

                    Label label = new Label
                    {
                        Text = markText,
                        FontSize = 11,
                        TextColor = Color.FromArgb(markType.Color),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                    };

                    Border border = new Border
                    {
                        Stroke = Color.FromArgb(markType.Color),
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Center,
                        StrokeThickness = 1,
                        StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle() { CornerRadius = 5 },
                        Content = label,
                        HeightRequest = size * 3,
                    };

                    Grid content = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        Margin = 2,
                        WidthRequest = size * 5,
                    };
                    content.Children.Add(border);

                    // The gesture wrapper takes the border's height and the inner grid's width so
                    // the tap area matches the visible cell.
                    var vg = new ViewGestures()
                    {
                        Background = Colors.Transparent,
                        AnimationEffect = ViewGestures.AnimationType.atScaling,
                        AnimationSpeed = 250,
                        AnimationScale = -5,
                        HeightRequest = border.HeightRequest,
                        WidthRequest = content.WidthRequest,
                        Content = content
                    };
                    // The tap passes the cell's own label and comment icon, which ChangeMark
                    // stores for the popup callback.
                    vg.Tap += (s, e) =>
                    {
                        ChangeMark(label, labelComment, mark, pupil.PupilId, markType.Color, markType.ViewRowsNumber);
                    };

                    StackLayout layout = new StackLayout 
                    {
                        Spacing = 2,
                        Margin = 0,
                        Padding = 0,
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.Start,
                    };

                    layout.Children.Add(vg);

                    if (labelComment != null)
                        layout.Children.Add(labelComment);

                    grid.Add(layout, col + 1, row + 1);
                }
            }

            // Scrolling in both directions lets many mark-type columns and pupil rows extend past
            // the screen.
            ScrollView sv = new ScrollView()
            {
                Orientation = ScrollOrientation.Both,
                Content = grid
            };

            var gridBorder = new Border()
            {
                Content = sv,
                BackgroundColor = Colors.White,
                Margin = new Thickness(8),
                Padding = new Thickness(8)
            };

            MarksLayout.Children.Add(gridBorder);

        });
    }

    async void ChangeMark(Label label, Label labelComment, PupilDiaryMark mark, int pupilID, string markColor, int viewRowsNumber)
    {
        // Editing is allowed for exam lessons, for marks whose type is not found or has no
        // LastEditableDate, and when the diary day is on or after that date. A null diary day with
        // a dated type falls to the toast.
        var markType = ViewModel.AllMarkTypes.FirstOrDefault(x => x.ID == mark.MarkTypeID);
        if (ViewModel.LessonType == Shared.Models.LessonType.Exam || markType?.LastEditableDate == null || (ViewModel.DiarySelected.Day != null && ViewModel.DiarySelected.Day >= markType.LastEditableDate))
        {
            selectedLabel = label;
            selectedLabelComment = labelComment;
            selectedMark = mark;
            selectedPupilID = pupilID;
            var characteristics = new List<MarkClassCharacteristic>();

            // Only marks tied to an educational plan get characteristics, and only those whose
            // plan list contains that plan. Each one starts selected if the mark already holds its
            // ID.
            if (mark.EducationalPlanID != null)
            {
                // A missing characteristics payload is treated as an empty list, so the popup
                // simply gets no characteristics.
                foreach (var item in ViewModel.ClassCharacteristicsData?.ClassCharacteristics ?? new List<Shared.Models.ClassCharacteristicModel>())
                {
                    if (item.EducationalPlanIDs != null && item.EducationalPlanIDs.Contains((int)mark.EducationalPlanID))
                    {
                        characteristics.Add(new MarkClassCharacteristic()
                        {
                            ID = item.ID,
                            Name = item.Name,
                            IsSelected = mark.ClassCharacteristicIDs?.Contains(item.ID) ?? false,
                        });
                    }
                }
            }

            // The same applySelectedResult method group is passed to every popup; the compiler
            // picks the overload that matches each view model's callback parameter type. Mark
            // types other than these three open nothing.
            switch (mark.Type)
            {
                case Shared.Models.MarkTypeType.Select:
                    await PopupPageNavigation.NavigateAsync<MarkSelectionPopupPage>(new MarkSelectionPopupPage(
                    new MarkSelectionViewModel(applySelectedResult, applySelectedResult, selectedMark.Values, characteristics, ResourceStrings.Mark, markColor))); 
                    break;

                case Shared.Models.MarkTypeType.String:
                    // A string mark with no value list opens no popup, so tapping it does nothing.
                    if (selectedMark.Values != null)
                        await PopupPageNavigation.NavigateAsync<MarkTextPopupPage>(new MarkTextPopupPage(
                        new MarkTextViewModel(applySelectedResult, selectedMark.Values, characteristics, ResourceStrings.Mark, markColor, viewRowsNumber)));                   
                    break;

                case Shared.Models.MarkTypeType.Int:
                    // A missing numeric mark opens the popup at its type's default value.
                    await PopupPageNavigation.NavigateAsync<MarkNumberPopupPage>(new MarkNumberPopupPage(
                    new MarkNumberViewModel(applySelectedResult, selectedMark.Mark.GetValueOrDefault(), characteristics, ResourceStrings.Mark, markColor))); 
                    break; 
            }               
        }
        else
            UserDialogs.Instance.Toast(ResourceStrings.YouCannotEditMarksForPreviousPeriod, TimeSpan.FromSeconds(Base.Session.Session.USERDIALOGS_TOAST_DURATION));
    }

    async void ChangeComment(Label labelComment, PupilDiaryMark mark, int pupilID)
    {
        await PopupPageNavigation.NavigateAsync<TextEditorPopupPage>(new TextEditorPopupPage(
            new TextEditorViewModel(
                (text) =>
                {
                    labelComment.TextColor = GetCommentColor(text);
                    mark.Comment = text;
                    ViewModel.UpdateComment(pupilID, mark.MarkTypeID, mark.Mark, mark.MarkTypeValueID, text);
                },
                ResourceStrings.MarkComment,
                ResourceStrings.Comment, ResourceStrings.InputComment,
                mark.Comment)));
    }

    /// <summary>
    /// Handles results of the select and number popups. A null item clears the mark: Mark becomes
    /// null, MarkValue "", the label shows EMPTY_MARK and the characteristic list becomes empty.
    /// </summary>
    void applySelectedResult(MarkSelectionItemModel selectedItem)
    {
        selectedMark.Mark = selectedItem?.MarkValue;
        selectedMark.MarkValue = selectedItem?.MarkValue.ToString() ?? "";
        var v = selectedItem?.MarkValue.ToString();
        selectedLabel.Text = v ?? EMPTY_MARK;
        if (selectedLabelComment != null)
        {
            // The comment icon shows only while the cell has a real value. When the value is
            // cleared, the mark's comment is dropped as well and the icon goes back to the empty
            // colour, so a comment never stays on an empty mark.
            selectedLabelComment.IsVisible = IsMarkEmpty(v);
            if (selectedLabelComment.IsVisible)
            {
                selectedLabelComment.TextColor = GetCommentColor(selectedMark.Comment);
            }
            else
            {
                selectedMark.Comment = null;
                selectedLabelComment.TextColor = Color.FromArgb(EMPTY_COMMENT_COLOR);
            }
        }
        selectedMark.ClassCharacteristicIDs = selectedItem?.ClassCharacteristicIDs ?? new List<int>();
        // Sent after the comment and characteristics are settled, so the view model gets a null
        // comment whenever the mark was cleared.
        ViewModel.UpdateMark(selectedPupilID, selectedMark.MarkTypeID, selectedItem?.MarkValue, selectedMark.Comment, selectedMark.ClassCharacteristicIDs);
    }

    /// <summary>
    /// The string-mark counterpart works the same way, but stores the chosen value's name and ID.
    /// It reports the ID through UpdateMarkString instead of a numeric value.
    /// </summary>
    void applySelectedResult(MarkTextItemModel selectedItem)
    {
        selectedMark.MarkValue = selectedItem?.MarkTypeValueName;
        selectedMark.MarkTypeValueID = selectedItem?.MarkTypeValueID;
        var v = selectedItem?.MarkTypeValueName;
        selectedLabel.Text = v ?? EMPTY_MARK;
        if (selectedLabelComment != null)
        {
            selectedLabelComment.IsVisible = IsMarkEmpty(v);
            if (selectedLabelComment.IsVisible)
            {
                selectedLabelComment.TextColor = GetCommentColor(selectedMark.Comment);
            }
            else
            {
                selectedMark.Comment = null;
                selectedLabelComment.TextColor = Color.FromArgb(EMPTY_COMMENT_COLOR);
            }
        }
        selectedMark.ClassCharacteristicIDs = selectedItem?.ClassCharacteristicIDs ?? new List<int>();
        ViewModel.UpdateMarkString(selectedPupilID, selectedMark.MarkTypeID, selectedItem?.MarkTypeValueID, selectedMark.Comment, selectedMark.ClassCharacteristicIDs);
    }

    /// <summary>
    /// Null and empty comments both give the empty colour; any other text gives the theme's
    /// Neutral900Color resource.
    /// </summary>
    Color GetCommentColor(string comment)
    {
        if (string.IsNullOrEmpty(comment))
        {
            return Color.FromArgb(EMPTY_COMMENT_COLOR);
        }

        // iOS має проблеми з кольорами в конструкції Colors.ColorNmae - Народжується з темних кольорів і стає білим
        return (Color)Application.Current.Resources["Neutral900Color"];
    }

    /// <summary>
    /// Returns true only when the text is a real mark: not null, not empty and not the EMPTY_MARK
    /// placeholder. For example "5" gives true and "..." gives false.
    /// </summary>
    bool IsMarkEmpty(string mark)
    {
        return !string.IsNullOrEmpty(mark) && mark != EMPTY_MARK;
    }
}
