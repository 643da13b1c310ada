/*
 * Builds the visual tree for one mark cell: a zero-spacing grid holding a centered, rounded border
 * that wraps a small label. The border's stroke and the label's text color are both bound to
 * "MarkColor", and the label's text is bound to "Mark". Each border's measure-invalidated event is
 * routed to a handler on root.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace SchoolApp.Pages.Course;

public partial class PupilCoursePage
{
	private sealed partial class CellTemplates
	{
		internal sealed partial class MarkCellTemplate
		{
			/// <summary>
			/// Creates new controls on every call, so no two cells share controls.
			/// </summary>
			internal object LoadDataTemplate()
			{
				Label label6 = new Label();
				Border border2 = new Border();
				Grid grid1 = new Grid();
				grid1.ColumnSpacing = 0d;
				grid1.RowSpacing = 0d;
				grid1.Margin = new Thickness(0d);
				// Every generated border adds its own subscription to this root handler.
				border2.MeasureInvalidated += root.SfBorderMark_MeasureInvalidated;
				border2.SetBinding(Border.StrokeProperty, "MarkColor");
				border2.VerticalOptions = LayoutOptions.Center;
				border2.HorizontalOptions = LayoutOptions.Center;
				RoundRectangle roundRectangle = new RoundRectangle();
				roundRectangle.CornerRadius = new CornerRadius(5d, 5d, 5d, 5d);
				border2.StrokeShape = roundRectangle;
				border2.StrokeThickness = 1d;
				label6.SetBinding(Label.TextProperty, "Mark");
				// This uses the same "MarkColor" path as the border stroke, so the outline and the
				// text always take one color.
				label6.SetBinding(Label.TextColorProperty, "MarkColor");
				label6.VerticalOptions = LayoutOptions.Center;
				label6.HorizontalOptions = LayoutOptions.Center;
				label6.VerticalTextAlignment = TextAlignment.Center;
				label6.FontSize = 9d;
				border2.Content = label6;
				grid1.Children.Add(border2);
				return grid1;
			}
		}
	}
}
