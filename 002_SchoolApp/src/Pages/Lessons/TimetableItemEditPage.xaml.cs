/*
 * Sizes the edit page's controls from App.ScreenWidth. The constructor derives one unit, a
 * fifteenth of the width, and sets editor, carousel, button and delete-icon spacing from its
 * fractions. The two SizeChanged handlers reapply the same unit to images and mark labels each
 * time they resize.
 */
using SchoolApp.Base.Controls;
using SchoolApp.Base.Page;
using System;

namespace SchoolApp.Pages.Lessons
{
    public partial class TimetableItemEditPage : BasePage
    {
        int margin;

        public TimetableItemEditPage()
        {
            InitializeComponent();
            // Integer division applies throughout: a width of 1080 gives a margin of 72, quarter
            // margins of 18 and a button corner radius of 4.
            margin = App.ScreenWidth / 15;
            editorTopic.Margin = new Thickness(margin, margin / 4, margin, margin / 4);
            editorTopic.Padding = new Thickness(margin / 4);
            editorNotes.Margin = new Thickness(margin, margin / 4, margin, margin / 4);
            editorNotes.Padding = new Thickness(margin / 4);
            // A width of 1080 gives 27 here, so both buttons request a height of 108.
            int size = App.ScreenWidth / 40;
            CorouselImage.HeightRequest = margin * 8;
            CorouselFrame.Margin = new Thickness(margin / 4, 0, margin / 4, 0);
            ButtonSelect.Margin = new Thickness(margin / 2, margin / 2, margin / 4, 8);
            ButtonSelect.CornerRadius = margin / 15;
            ButtonSelect.HeightRequest = size * 4;
            ButtonTake.Margin = new Thickness(margin / 4, margin / 2, margin / 2, 8);
            ButtonTake.CornerRadius = margin / 15;
            ButtonTake.HeightRequest = size * 4;
            ImageDelete.WidthRequest = margin;
            ImageDelete.HeightRequest = margin;
            ImageDelete.Margin = margin / 4;
        }

        private void CustomImage_SizeChanged(object sender, EventArgs e)
        {
            // This is the constructor's unit. The parent Grid gets twice the icon height, which
            // leaves room for the icon's quarter-unit top and bottom margins.
            int size = App.ScreenWidth / 15;
            (sender as CustomImage).WidthRequest = size;
            (sender as CustomImage).HeightRequest = size;
            (sender as CustomImage).Margin = new Thickness(size / 2, size / 4, size / 2, size / 4);
            (((sender as CustomImage).Parent as Grid)).HeightRequest = size * 2;
        }

        private void LabelMark_SizeChanged(object sender, EventArgs e)
        {
            // A width of 1080 gives a unit of 72, so the label requests a width of 108.
            int size = App.ScreenWidth / 15;
            (sender as Label).WidthRequest = size * 1.5;
        }
    }
}
