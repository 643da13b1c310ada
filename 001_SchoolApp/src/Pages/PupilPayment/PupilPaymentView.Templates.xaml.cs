/*
 * Builds the pupil payment screen's controls in code. There is a header template with the balance
 * and a show-paid check box, and a bordered card for each payment. Each card's detail block and
 * actions appear only when the item's IsDetailVisible is true. Two small helpers build the detail
 * lines and command buttons. Data flows in only through bindings, which are matched by property
 * name against whatever binding context each created view receives. Colors and styles are looked
 * up by key, first in the view's own resources and then in the application's.
 */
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
        /// <summary>
        /// The factory lambda runs each time the template is instantiated, so every header gets its
        /// own controls and bindings rather than sharing one tree.
        /// </summary>
        private DataTemplate CreateBalanceHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerGrid = new Grid();
                // The outer grid takes the page background color, so the border's 8/4 margin shows
                // that color around the white card.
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
                // The 3* and 2* columns split the width 3:2. For example, 500 units of width gives
                // the caption column 300 and the value column 200.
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
                // The fixed caption sits in row 0, column 0, and the bound balance sits beside it
                // in column 1.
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
                // Both the text and its color are bound, so the source object decides the
                // balance's text color as well as its value.
                labelBalance.SetBinding(Label.TextProperty, "CalculatedTotal");
                labelBalance.SetBinding(Label.TextColorProperty, "CalculatedTotalColor");
                contentGrid.Children.Add(labelBalance);

                var showPaidCheckBox = new CheckBoxView();
                Grid.SetRow(showPaidCheckBox, 1);
                // The check box fills row 1 across both columns, and its checked state follows
                // ShowAllPayments on the binding context.
                Grid.SetColumnSpan(showPaidCheckBox, 2);
                showPaidCheckBox.SetBinding(CheckBoxView.IsCheckedProperty, "ShowAllPayments");
                showPaidCheckBox.SetValue(CheckBoxView.TextProperty, ResourceStrings.ShowPaid);
                contentGrid.Children.Add(showPaidCheckBox);

                // Nesting order is content grid inside border inside header grid. The header grid
                // is what the template returns.
                frame.Content = contentGrid;
                headerGrid.Children.Add(frame);
                return headerGrid;
            });
        }

        /// <summary>
        /// One payment row: name and balance, the last date and the paid amount; a tap on the row
        /// shows the details (IsDetailVisible) with the comment, details and pay actions.
        /// </summary>
        private View LoadItemTemplate()
        {
            // Unlike the header, this returns one finished view rather than a template, so each
            // call builds a new tree. There are three auto rows: name and total, date and paid
            // amount, then the detail block.
            var contentGrid = new Grid
            {
                BackgroundColor = Colors.White,
                Padding = new Thickness(8)
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var nameLabel = new Label { FontSize = 16, FontFamily = "MediumFontFamily" };
            nameLabel.SetValue(Label.TextColorProperty, FindResource("Neutral900Color"));
            nameLabel.SetBinding(Label.TextProperty, "Name");
            // Grid.Add takes the column before the row, so this means column 0, row 0.
            contentGrid.Add(nameLabel, 0, 0);

            var totalLabel = new Label { FontSize = 14, HorizontalTextAlignment = TextAlignment.End };
            totalLabel.SetBinding(Label.TextProperty, "CalculatedTotal");
            totalLabel.SetBinding(Label.TextColorProperty, "CalculatedTotalColor");
            // The total uses the same two bound properties as the header balance, placed in column
            // 1 and aligned to the end.
            contentGrid.Add(totalLabel, 1, 0);

            var dateLabel = new Label { FontSize = 12 };
            dateLabel.SetValue(Label.TextColorProperty, FindResource("Neutral400Color"));
            dateLabel.SetBinding(Label.TextProperty, "LastDate");
            contentGrid.Add(dateLabel, 0, 1);

            var paidLabel = new Label { FontSize = 12, HorizontalTextAlignment = TextAlignment.End };
            paidLabel.SetValue(Label.TextColorProperty, FindResource("Neutral400Color"));
            paidLabel.SetBinding(Label.TextProperty, "PaidAmount");
            contentGrid.Add(paidLabel, 1, 1);

            var details = new StackLayout { Spacing = 4, Margin = new Thickness(0, 8, 0, 0) };
            // Only this block depends on IsDetailVisible; the two summary rows above it stay
            // visible.
            details.SetBinding(VisualElement.IsVisibleProperty, "IsDetailVisible");
            details.Children.Add(CreateDetailLine(ResourceStrings.AmountDue, "RequiredAmount"));
            details.Children.Add(CreateDetailLine(ResourceStrings.Fine, "CalculatedFine"));
            // PaidAmount is bound twice, once in the summary row and again in this detail line.
            details.Children.Add(CreateDetailLine(ResourceStrings.PaidAmount, "PaidAmount"));
            details.Children.Add(CreateDetailLine(ResourceStrings.PaymentDate, "PaidDate"));
            details.Children.Add(CreateDetailLine(ResourceStrings.Comment, "Comment"));

            var actions = new HorizontalStackLayout { Spacing = 8 };
            actions.Children.Add(CreateDetailButton(ResourceStrings.Comment, "AddCommentCommand"));
            actions.Children.Add(CreateDetailButton(ResourceStrings.PaymentDetails, "ShowPaymentDetailsCommand"));
            var payButton = CreateDetailButton(ResourceStrings.Payments, "PayCommand");
            // The pay button has its own visibility binding to ShowPayment, so it can stay hidden
            // even while the detail block is shown.
            payButton.SetBinding(VisualElement.IsVisibleProperty, "ShowPayment");
            actions.Children.Add(payButton);
            details.Children.Add(actions);
            contentGrid.Add(details, 0, 2);
            // The block is added at column 0, row 2 and then spanned over both columns so the
            // lines use the full card width.
            Grid.SetColumnSpan(details, 2);

            // The card gets the same padding, margin and style key as the header frame, so rows
            // line up with the balance card.
            return new Border
            {
                Padding = new Thickness(1),
                Margin = new Thickness(8, 4, 8, 4),
                Style = FindResource("MainBorderStyle") as Style,
                Content = contentGrid
            };
        }

        /// <summary>
        /// A caption and the bound value beside it, for the detail part of a payment row.
        /// </summary>
        private View CreateDetailLine(string caption, string path)
        {
            // Only the value label is bound, with the path passed in; the caption is fixed text.
            var valueLabel = new Label { FontSize = 14 };
            valueLabel.SetBinding(Label.TextProperty, path);
            return new HorizontalStackLayout
            {
                Spacing = 8,
                Children = { new Label { Text = caption, FontSize = 14, FontFamily = "MediumFontFamily" }, valueLabel }
            };
        }

        /// <summary>
        /// A plain text button bound to one of the row's commands.
        /// </summary>
        private Button CreateDetailButton(string text, string commandPath)
        {
            var button = new Button { Text = text, FontSize = 14, BackgroundColor = Colors.Transparent };
            button.SetValue(Button.TextColorProperty, FindResource("Primary400Color"));
            // The command is bound by path against the row's own context, so each row's button
            // runs that row's command; no command parameter is set.
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        private object FindResource(string key)
        {
            // The view's own dictionary is searched first, so a key defined here takes precedence
            // over the same key in the application.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            // Application.Current is checked for null before its resources are searched.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            // Null is returned when neither dictionary has the key. The "as Style" casts at the
            // call sites then also yield null.
            return null;
        }
    }
}
