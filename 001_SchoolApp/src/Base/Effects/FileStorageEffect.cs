/*
 * Supplies attached bindable properties for a click command, its parameter and a file-storage
 * value, plus static commands that open a long-press popup with download and share actions.
 * LongPressCommand calls ShowPopup, which builds a small SfPopup of buttons for a FileStorageModel
 * item. Those buttons run DownloadCommand or ShareCommand, whose handlers call FileHelper and then
 * dismiss the popup held in the shared static field. Because that field is static, only one popup
 * is tracked for the whole app at a time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using SchoolApp.Resx;
using System;
using System.Windows.Input;
using SchoolApp.Shared.Helpers;
using SchoolApp.Base.Helpers;
using SchoolApp.Models;
using Mopups.Pages;
using Sentry;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Buttons;

namespace SchoolApp.Base.Effects
{
    public class FileStorageEffect : RoutingEffect
    {
     #region Properties

        /// <summary>
        /// Attached property that stores an ICommand on any BindableObject; the getter and setter
        /// below read and write it.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.CreateAttached("ClickCommand", typeof(ICommand), typeof(FileStorageEffect), null);

        public static ICommand GetClickCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(ClickCommandProperty);
        }

        public static void SetClickCommand(BindableObject view, ICommand value)
        {
            view.SetValue(ClickCommandProperty, value);
        }

        public static readonly BindableProperty ClickCommandParameterProperty =
            BindableProperty.CreateAttached("ClickCommandParameter", typeof(object), typeof(FileStorageEffect), null);

        public static object GetClickCommandParameter(BindableObject view)
        {
            return view.GetValue(ClickCommandParameterProperty);
        }

        public static void SetClickCommandParameter(BindableObject view, object value)
        {
            view.SetValue(ClickCommandParameterProperty, value);
        }

        /// <summary>
        /// Each access creates a new Command that forwards its parameter to ShowPopup.
        /// </summary>
        public static ICommand LongPressCommand => new Command<object>(ShowPopup);

        public static readonly BindableProperty FileStorageProperty =
            BindableProperty.CreateAttached("FileStorage", typeof(object), typeof(FileStorageEffect), null);

        public static object GetFileStorage(BindableObject view)
        {
            return view.GetValue(FileStorageProperty);
        }

        public static void SetFileStorage(BindableObject view, object value)
        {
            view.SetValue(FileStorageProperty, value);
        }

        /// <summary>
        /// Holds the most recently shown popup so ShowPopup can refuse to open a second one and the
        /// action handlers can dismiss it.
        /// </summary>
        private static SfPopup popupLayout;

        #endregion

        #region Event

        private static void ShowPopup(object item)
        {
            try
            {
                // A long press while a popup is still open does nothing, so popups never stack.
                if(popupLayout == null || !popupLayout.IsOpen)
                {
                    StackLayout mainStack = new StackLayout()
                    {
                        BackgroundColor = Colors.White
                    };

                    // Both this check and the next test for FileStorageModel, so any such item
                    // gets a Download button followed by a Share button.
                    if(item is FileStorageModel videoStorage)
                    {
                        var downloadButton = new SfButton()
                        {
                            Text = ResourceStrings.Download,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            HeightRequest = 50.0,
                            FontFamily = Microsoft.Maui.Controls.Application.Current.Resources.MediumFontFamily(),
                            Background = Colors.White,
                            TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral900Color"],
                            Command = DownloadCommand,
                            CommandParameter = videoStorage
                        };

                        mainStack.Children.Add(downloadButton);
                    }

                    if(item is FileStorageModel photoStorage)
                    {
                        var shareButton = new SfButton()
                        {
                            Text = ResourceStrings.Share,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            HeightRequest = 50.0,
                            FontFamily = Microsoft.Maui.Controls.Application.Current.Resources.MediumFontFamily(),
                            Background = Colors.White,
                            TextColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["Neutral900Color"],
                            Command = ShareCommand,
                            CommandParameter = photoStorage
                        };

                        mainStack.Children.Add(shareButton);
                    }

                    // The height is 50 per button to match each HeightRequest, giving 100 for the
                    // two-button case, or 0 when the item is not a FileStorageModel; the width is
                    // half of App.ScreenWidth.
                    popupLayout = new SfPopup()
                    {
                        ContentTemplate = new DataTemplate(() => mainStack),
                        ShowHeader = false,
                        ShowFooter = false,
                        PopupStyle = new PopupStyle
                        {
                            CornerRadius =  4
                        },
                        HeightRequest = mainStack.Children.Count * 50,
                        WidthRequest = App.ScreenWidth / 2,
                        Padding = 0.0,
                    };

                    popupLayout.Show(false);
                }
            }
            catch (Exception ex)
            {
                // Attaches the item's text to the Sentry scope before capturing, so the report
                // shows which item failed.
                SentrySdk.ConfigureScope(scope =>
                {
                    scope.SetExtra("item", item.ToString());
                    SentrySdk.CaptureException(ex);
                });
            }
        }

        /// <summary>
        /// Like the other command properties, this returns a fresh Command on every read.
        /// </summary>
        public static ICommand DownloadCommand => new Command<FileStorageModel>(OnDownload);

        /// <summary>
        /// The popup is dismissed after the download call finishes, and also when the model is
        /// null.
        /// </summary>
        private static async void OnDownload(FileStorageModel model)
        {
            if(model != null)
            {
                await FileHelper.DownloadFile(model.StorageURL, model.Name, model.FileType, model.ContentType);
            }

            popupLayout?.Dismiss();
        }

        public static ICommand ShareCommand => new Command<FileStorageModel>(OnShare);

        /// <summary>
        /// Runs the share inside a BusyViewModelHelper scope that is disposed when the using block
        /// ends, even when an exception is caught; errors go to Sentry.
        /// </summary>
        private static async void OnShare(FileStorageModel model)
        {
            using (new BusyViewModelHelper())
            {
                try
                {
                    if (model is not null)
                        await FileHelper.ShareFile(ExtendedFileStorageModel.FromFileStorageModel(model));

                    // Inside the try, so a failed share is reported but leaves the popup open.
                    popupLayout?.Dismiss();
                }
                catch (Exception ex)
                {
                    SentrySdk.CaptureException(ex);
                }
            }
        }
     #endregion
    }
}
