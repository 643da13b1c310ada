using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Base.Controls.Input;
using SchoolApp.Base.Page;
using SchoolApp.Resx;

namespace SchoolApp.Pages.PupilPayment
{
    public partial class PupilPaymentView : BaseHeaderView
    {
        private DataTemplate CreateBalanceHeaderTemplate()
        {
            // The factory runs once per header instance, so every control here is built fresh and
            // none is shared between realized headers.
            return new DataTemplate(() =>
            {
                var headerGrid = new Grid();
                // The background is set through SetValue with the raw lookup result rather than an
                // initializer, so a missing key passes null and leaves the default background
                // instead of failing a cast.
                headerGrid.SetValue(VisualElement.BackgroundColorProperty, FindResource("PageBackgroundColor"));

                var frame = new Border
                {
                    StyleId = "frame",
                    Padding = new Thickness(1),
                    Margin = new Thickness(8, 4, 8, 4),
                    Style = FindResource("MainBorderStyle") as Style
                };

                var contentGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Colors.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                var balanceCaption = new Label
                {
                    Text = ResourceStrings.Balance,
                    FontSize = 16,
                    FontFamily = "MediumFontFamily",
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(8)
                };
                Grid.SetRow(balanceCaption, 0);
                Grid.SetColumn(balanceCaption, 0);
                balanceCaption.SetValue(Label.TextColorProperty, FindResource("Neutral900Color"));
                contentGrid.Children.Add(balanceCaption);

                var labelBalance = new Label
                {
                    StyleId = "labelBalance",
                    FontSize = 14,
                    Margin = new Thickness(8)
                };
                Grid.SetRow(labelBalance, 0);
                Grid.SetColumn(labelBalance, 1);
                // Both bindings resolve against the header's inherited BindingContext, so the
                // balance text and its state colour stay in step with the same source object.
                labelBalance.SetBinding(Label.TextProperty, "CalculatedTotal");
                labelBalance.SetBinding(Label.TextColorProperty, "CalculatedTotalColor");
                contentGrid.Children.Add(labelBalance);

                var showPaidCheckBox = new CheckBoxView();
                Grid.SetRow(showPaidCheckBox, 1);
                // Spanning both columns lets the tick box use the full width under the 3:2 caption
                // and balance row.
                Grid.SetColumnSpan(showPaidCheckBox, 2);
                // The tick box binds with the property's default mode; when checked, the list
                // includes paid payments as well as outstanding ones.
                showPaidCheckBox.SetBinding(CheckBoxView.IsCheckedProperty, "ShowAllPayments");
                showPaidCheckBox.SetValue(CheckBoxView.TextProperty, ResourceStrings.ShowPaid);
                contentGrid.Children.Add(showPaidCheckBox);

                frame.Content = contentGrid;
                headerGrid.Children.Add(frame);
                return headerGrid;
            });
        }

        /// <summary>
        /// Page resources win over application resources for the same key; an absent key yields
        /// null, never an exception.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
