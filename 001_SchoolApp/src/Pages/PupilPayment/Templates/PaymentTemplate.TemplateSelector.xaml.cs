/*
 * Displays pupil payment rows in a list, choosing for each item between a payment cell and an info
 * cell. The selector makes both templates once, then returns one of them for each
 * PupilPaymentModel according to its IsInfoField flag. The cell also holds a static builder for a
 * code-defined row template: a two-column grid that binds the item's Name and RequiredAmount.
 */
using SchoolApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SchoolApp.Pages.PupilPayment.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentTemplate : ViewCell
	{
		public PaymentTemplate ()
		{
			InitializeComponent();
            // Bindings in the cell's XAML resolve against the cell itself until another binding
            // context is assigned.
            BindingContext = this;
        }

        private static DataTemplate CreatePaymentRowTemplate()
        {
            return new DataTemplate(() =>
            {
                // This lookup runs each time a row is built, and it fails if the key is missing or
                // does not hold a Color.
                var textColor = (Color)Application.Current.Resources["Neutral900Color"];

                // With 3:2 star widths, a 300-unit row gives 180 to the name and 120 to the
                // amount.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                    }
                };

                var nameLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = textColor,
                    FontSize = 12,
                    Margin = new Thickness(8)
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var nameLayout = new StackLayout();
                nameLayout.Children.Add(nameLabel);
                grid.Children.Add(nameLayout, 0, 0);

                var amountLabel = new Label
                {
                    VerticalOptions = LayoutOptions.End,
                    TextColor = textColor,
                    FontSize = 12,
                    Margin = new Thickness(8)
                };
                // This label sits in column 1 and aligns to the bottom, so it lines up with the
                // last line of a wrapped name.
                amountLabel.SetBinding(Label.TextProperty, "RequiredAmount");
                grid.Children.Add(amountLabel, 1, 0);

                return grid;
            });
        }
	}

    public class PupilPaymentDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PaymentTemplate { get; set; }
        public DataTemplate InfoTemplate { get; set; }
        public PupilPaymentDataTemplateSelector()
        {
            // Retain instances!
            PaymentTemplate = new DataTemplate(typeof(PaymentTemplate));
            InfoTemplate = new DataTemplate(typeof(InfoTemplate));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The direct cast throws for items that are not PupilPaymentModel, and a null item
            // fails at the flag check.
            var PupilPayment = (PupilPaymentModel)item;
            if (PupilPayment.IsInfoField)
            {
                return InfoTemplate;
            }
            else 
            {
                return PaymentTemplate;
            }
        }
    }
}
