/*
 * Builds the per-item view for attached files in the news-send page: a horizontal row with a round
 * file icon followed by the file's name. The row's FileStorageEffect is bound to the item's
 * FileStorageModel. Its click command comes from the binding context of the element named
 * NewsSendPopupPage, and the item itself is the command parameter. Colour resources come from a
 * helper that checks the page's resources before the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Base.Effects;
using SchoolApp.Base.Page;

namespace SchoolApp.Pages.News
{
    public partial class NewsSendPage : BasePage
    {
        #region Шаблоны
        /// <summary>
        /// Шаблон элемента прикреплённого файла
        /// </summary>
        public DataTemplate FileStorageItemTemplate => new DataTemplate(CreateFileStorageView);

        /// <summary>
        /// The DataTemplate calls this once for each item it shows, so every file row gets its own
        /// view tree, and these bindings resolve against that item's binding context.
        /// </summary>
        private View CreateFileStorageView()
        {
            var fileLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
            };

            fileLayout.SetBinding(FileStorageEffect.FileStorageProperty, "FileStorageModel");
            fileLayout.SetBinding(FileStorageEffect.ClickCommandProperty, new Binding("BindingContext.ShowFileCommand", source: FindByName("NewsSendPopupPage")));
            // The "." path passes the whole list item, not just its model, as the parameter of
            // ShowFileCommand.
            fileLayout.SetBinding(FileStorageEffect.ClickCommandParameterProperty, ".");
            fileLayout.Effects.Add(new FileStorageEffect());

            var fileIcon = new CircleIconButton();
            fileIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            fileIcon.SetValue(CircleIconButton.CircleTextColorProperty, GetStaticResource("Primary400Color"));
            fileIcon.SetValue(CircleIconButton.CircleFontSizeProperty, 30d);
            fileIcon.SetValue(CircleIconButton.IconTextProperty, "\uF15B");
            fileIcon.SetValue(CircleIconButton.IconFontFamilyProperty, "FASolidFontFamily");
            fileIcon.SetValue(CircleIconButton.IconFontSizeProperty, 12d);
            fileIcon.SetValue(CircleIconButton.IconTextColorProperty, GetStaticResource("Neutral000Color"));
            // Makes taps on the icon fall through to the layout, where the effect's click command
            // handles them.
            fileIcon.SetValue(VisualElement.InputTransparentProperty, true);

            fileLayout.Children.Add(fileIcon);

            var fileName = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 16d,
                FontFamily = "FAMediumFontFamily",
                LineHeight = 1.5,
                Margin = new Thickness(8d, 0d, 0d, 0d)
            };

            // The label shows the model's Name and expands to fill the rest of the row beside the
            // icon.
            fileName.SetBinding(Label.TextProperty, "FileStorageModel.Name");

            fileLayout.Children.Add(fileName);

            return fileLayout;
        }

        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // A key found in neither dictionary yields null instead of an exception.
            return null;
        }
        #endregion
    }
}
