/*
 * Part of the lesson homework answer page. It attaches a new LessonHomeworkAnswerViewModel as the
 * binding context, builds a data template for one attached file row, and resolves style resources
 * for that template. Each row binds to an item's FileStorageModel and forwards clicks to a command
 * on another element's binding context.
 */
using System.Reactive.Linq;
using Mopups.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.Effects;
using SchoolApp.Base.Page;
using SchoolApp.Methodic.PreviewDoc;
using SchoolApp.Models;
using SchoolApp.Popup.Library;
using SchoolApp.PopupItems.PreviewDoc;
using SchoolApp.Services;
using SchoolApp.ViewModels.Library;
using SchoolApp.ViewModels.Lessons;
using SchoolApp.WebServices.Journals;
using SchoolApp.WebServices.Methodics;
using SchoolApp.WebServices.Questions;
using Syncfusion.Maui.ImageEditor;

namespace SchoolApp.Pages.Lessons;

public partial class LessonHomeworkAnswerPage : BasePage
{
    #region Properties

    #endregion

    #region Constructor

    public LessonHomeworkAnswerPage()
    {
        InitializeComponent();
        // Each page instance gets its own view model, so page state is not shared between
        // instances.
        BindingContext = new LessonHomeworkAnswerViewModel();
    }

    #endregion

    #region Settings

    private DataTemplate CreateFileStorageItemTemplate()
    {
        // The factory runs once per displayed item, so every row gets its own layout, effect and
        // child views.
        return new DataTemplate(() =>
        {
            var fileLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
            };
            fileLayout.SetBinding(FileStorageEffect.FileStorageProperty, new Binding(nameof(ExtendedFileStorageModel.FileStorageModel)));
            // The command comes from the BindingContext of the element registered as "PopupPage",
            // not from the row item. The parameter on the next line passes the clicked file's
            // model to it.
            fileLayout.SetBinding(FileStorageEffect.ClickCommandProperty, new Binding("BindingContext.ShowFileCommand", source: this.FindByName("PopupPage")));
            fileLayout.SetBinding(FileStorageEffect.ClickCommandParameterProperty, new Binding(nameof(ExtendedFileStorageModel.FileStorageModel)));
            fileLayout.Effects.Add(new FileStorageEffect());

            // InputTransparent lets taps on the icon reach the layout, where the effect handles
            // clicks.
            var fileIcon = new CircleIconButton
            {
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            // If neither the page nor the application defines the key, FindResource returns null
            // and that null is assigned.
            fileIcon.SetValue(CircleIconButton.CircleTextColorProperty, FindResource("Primary400Color"));
            fileIcon.SetValue(CircleIconButton.CircleFontSizeProperty, 30d);
            fileIcon.SetValue(CircleIconButton.IconTextProperty, "\uF15B");
            fileIcon.SetValue(CircleIconButton.IconFontFamilyProperty, "FASolidFontFamily");
            fileIcon.SetValue(CircleIconButton.IconFontSizeProperty, 12d);
            fileIcon.SetValue(CircleIconButton.IconTextColorProperty, FindResource("Neutral000Color"));
            fileLayout.Children.Add(fileIcon);

            var fileName = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16d,
                FontFamily = "FAMediumFontFamily",
                LineHeight = 1.5,
                Margin = new Thickness(8d, 0d, 0d, 0d)
            };
            fileName.SetBinding(Label.TextProperty, new Binding("FileStorageModel.Name"));
            fileLayout.Children.Add(fileName);

            return fileLayout;
        });
    }

    #endregion

    #region Public and private methods

    /// <summary>
    /// Page resources take priority over application resources. A key defined in both resolves to
    /// the page's value.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            return pageValue;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            return appValue;

        return null;
    }

    #endregion

    #region Events

    #endregion
}
