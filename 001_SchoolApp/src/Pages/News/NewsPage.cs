/*
 * Sizes an image rotator and three reaction elements from the screen width, then on each
 * appearance subscribes to the view model's image-ready event and rebuilds one download button per
 * file. When images are ready, the image grid is shown only if images exist, and looping and
 * swiping are turned on only for more than one. Tapping the rotator opens a popup viewer at the
 * current image.
 */
using System;
using System.Linq;
using SchoolApp.Base.Popups;
using SchoolApp.Base.Page;
using SchoolApp.ViewModels.News;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Buttons;

namespace SchoolApp.Pages.News;

public partial class NewsPage : BasePage
{
    public NewsPage()
    {
        InitializeComponent();

        // The rotator is eight fifteenths of the screen width tall; a width of 375 gives cells of
        // 25 and a height of 200.
        var cellWidth = App.ScreenWidth / 15;
        rotator.HeightRequest = (double)cellWidth * 8;
        // Three equal widths after setting aside 50 for spacing, so 375 gives about 108 each.
        reaction1.WidthRequest = reaction2.WidthRequest = reaction3.WidthRequest = (App.ScreenWidth - 50) / 3;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (BindingContext is NewsViewModel viewModel)
        {
            // OnAppearing runs on every return to the page, so this handler is added again each
            // time and the file buttons are rebuilt.
            viewModel.ImagesPrepared += imagesPrepared;
            // Clearing first keeps buttons from piling up on repeat appearances.
            FilesStack.Children.Clear();
            if (viewModel.ShowFiles && viewModel.Files != null)
                foreach (var file in viewModel.Files)
                    FilesStack.Children.Add(new SfButton
                    {
                        Command = viewModel.DownloadFileCommand,
                        CommandParameter = file,
                        Style = (Style)Application.Current.Resources["GeneralButton"],
                        Margin = new Thickness(10),
                        Text = file.Name,
                        Padding = new Thickness(5),
                        HeightRequest = 45
                    });
        }
    }

    void imagesPrepared()
    {
        if (BindingContext is NewsViewModel viewModel)
            if (viewModel?.TimetableImages?.Any() == true)
            {
                gridImages.IsVisible = true;

                // With a single image there is nothing to swipe or loop to.
                if (viewModel.TimetableImages.Count > 1)
                {
                    rotator.EnableLooping = true;
                    rotator.EnableSwiping = true;
                }
                else
                {
                    rotator.EnableLooping = false;
                    rotator.EnableSwiping = false;
                }
            }
            else gridImages.IsVisible = false;
    }

    async void Rotator_Tapped(object sender, EventArgs e)
    {
        // The viewer gets a list copy of the images and opens at the rotator's selected index.
        if (BindingContext is NewsViewModel viewModel) await PopupPageNavigation.NavigateAsync<ImageViewerPopupPage>(new ImageViewerPopupPage(new ImageViewerViewModel(viewModel.TimetableImages.ToList(), rotator.SelectedIndex)));
    }
}
