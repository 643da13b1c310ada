/*
 * Implements a vertical drag panel: a pan gesture slides DragBorder between a collapsed rest at 0
 * and an expanded rest at MaxPosition minus MinPosition, while the header container moves from
 * -VisibleMinPosition toward 0 in proportion. UpdateTranslations turns the position properties
 * into that travel range and the midpoint that decides where a released drag snaps. The body
 * container's first measured height is pinned, and on expansion its requested height is reduced by
 * the travel distance.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;

namespace SchoolApp.Base.Controls.ExpandView;

public partial class ExpandView : ContentView
{
	public static readonly BindableProperty MinPositionProperty = BindableProperty.Create(nameof(MinPosition),
		typeof(double), typeof(ExpandView),
		0d, propertyChanged: MinPositionChanged, defaultBindingMode: BindingMode.OneWay);

	/// <summary>
	/// DragBorder's translation bounds and snap midpoint, recomputed by UpdateTranslations whenever
	/// MinPosition or MaxPosition changes.
	/// </summary>
	private double MinTranslation;
	public static readonly BindableProperty MaxPositionProperty = BindableProperty.Create(nameof(MaxPosition),
		typeof(double), typeof(ExpandView),
		100d, propertyChanged: MaxPositionChanged, defaultBindingMode: BindingMode.OneWay);

	private double MaxTranslation;
	public static readonly BindableProperty VisibleMinPositionProperty = BindableProperty.Create(
		nameof(VisibleMinPosition),
		typeof(double), typeof(ExpandView),
		0d, propertyChanged: VisibleMinPositionChanged, defaultBindingMode: BindingMode.OneWay);

	private double HalfTranslation;
	public static readonly BindableProperty VisibleMaxPositionProperty = BindableProperty.Create(
		nameof(VisibleMaxPosition),
		typeof(double), typeof(ExpandView),
		100d, defaultBindingMode: BindingMode.OneWay);

	/// <summary>
	/// First positive height of ContentContainer; zero means it has not been measured yet.
	/// </summary>
	private double ContentHeight;

	public ExpandView()
	{
		InitializeComponent();
		UpdateTranslations();
		SizeChanged += OnSizeChanged;
	}

	private double _CurrentTranslation = 0;

	private void OnSizeChanged(object sender, EventArgs e)
	{
		// Pins the first measured height as HeightRequest, so expansion later shrinks it from a
		// fixed baseline.
		if (ContentHeight <= 0 && ContentContainer.Height > 0)
		{
			ContentHeight = ContentContainer.Height;
			ContentContainer.HeightRequest = ContentContainer.Height;
		}
	}

	public View HeaderContent
	{
		get => HeaderContentContainer.Content;
		set => HeaderContentContainer.Content = value;
	}

	public View BodyContent
	{
		get => ContentContainer.Content;
		set => ContentContainer.Content = value;
	}

	public double MinPosition
	{
		get => (double)GetValue(MinPositionProperty);
		set => SetValue(MinPositionProperty, value);
	}

	private static void MinPositionChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is ExpandView control)
		{
			var value = (double)newValue;
			// DragBorder sits MinPosition below the top, so its travel is measured from there.
			control.DragBorder.Margin = new Thickness(0, value, 0, 0);
			control.UpdateTranslations();
		}
	}

	public double MaxPosition
	{
		get => (double)GetValue(MaxPositionProperty);
		set => SetValue(MaxPositionProperty, value);
	}

	private static void MaxPositionChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is ExpandView control)
		{
			var value = (double)newValue;
			control.UpdateTranslations();
		}
	}

	public double VisibleMinPosition
	{
		get => (double)GetValue(VisibleMinPositionProperty);
		set => SetValue(VisibleMinPositionProperty, value);
	}

	private static void VisibleMinPositionChanged(BindableObject bindable, object oldValue, object newValue)
	{
		// While expanded the header stays at 0, so a new value only takes effect while collapsed.
		if (bindable is ExpandView control && !control.IsExpanded)
		{
			var value = (double)newValue;
			control.HeaderContentContainer.TranslationY = -value;
		}
	}

	public double VisibleMaxPosition
	{
		get => (double)GetValue(VisibleMaxPositionProperty);
		set => SetValue(VisibleMaxPositionProperty, value);
	}

	public bool IsExpanded { get; set; } = false;

	private void UpdateTranslations()
	{
		MinTranslation = 0;
		// For example, MinPosition 20 and MaxPosition 100 give a travel of 0 to 80 with a midpoint
		// of 40.
		MaxTranslation = MaxPosition - MinPosition;
		HalfTranslation = (MaxTranslation - MinTranslation) / 2;
	}

	private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
	{
		if (ContentHeight <= 0)
		{
			ContentHeight = this.ContentContainer.Height;
			// Drags are ignored until the body has a real height.
			if (ContentHeight <= 0) return;
		}

		switch (e.StatusType)
		{
			case GestureStatus.Running:
				// On Android the border's current offset is the base; on other platforms the
				// resting position is. For example, expanded with MaxTranslation 80 and TotalY -30
				// gives 50.
				_CurrentTranslation = (Device.RuntimePlatform == Device.Android ? DragBorder.TranslationY : (IsExpanded ? MaxTranslation : 0)) + e.TotalY;
				if (_CurrentTranslation < MinTranslation)
				{
					_CurrentTranslation = MinTranslation;
				}
				else if (_CurrentTranslation > MaxTranslation)
				{
					_CurrentTranslation = MaxTranslation;
				}

				DragBorder.TranslationY = _CurrentTranslation;
				// The header offset is interpolated: with VisibleMinPosition 40, a translation of
				// 40 out of 80 gives -40 + 20 = -20.
				HeaderContentContainer.TranslationY = -VisibleMinPosition + (VisibleMinPosition * _CurrentTranslation / (MaxTranslation - MinTranslation));
				break;
			case GestureStatus.Completed:
			case GestureStatus.Canceled:
				// On release the panel snaps instantly (zero duration) to the nearer end; a drag
				// resting exactly at the midpoint expands.
				if (_CurrentTranslation < HalfTranslation)
				{
					DragBorder.TranslateTo(0, 0, 0);
					ContentContainer.HeightRequest = ContentHeight;
					HeaderContentContainer.TranslationY = -VisibleMinPosition;
					IsExpanded = false;
				}
				else
				{
					DragBorder.TranslateTo(0, MaxTranslation, 0);
					ContentContainer.HeightRequest = ContentHeight - MaxTranslation;
					HeaderContentContainer.TranslationY = 0;
					IsExpanded = true;
				}

				break;
			case GestureStatus.Started:
				// The offset is reset, so a release with no Running update compares 0 against the
				// midpoint.
				_CurrentTranslation = 0;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}
