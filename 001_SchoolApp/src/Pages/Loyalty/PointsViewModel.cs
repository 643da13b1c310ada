/*
 * Holds a list of loyalty points for binding. Each new list is passed through the base class's
 * SetField.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;

namespace SchoolApp.Pages.Loyalty
{
	public class PointsViewModel : PropertyChangedBase
	{
		List<LoyaltyPoint> _Points;

		public PointsViewModel(List<LoyaltyPoint> points)
		{
			Points = points;
		}

		public List<LoyaltyPoint> Points
		{
			get
			{
				return _Points;
			}

			set
			{
				SetField(ref _Points, value);
			}
		}
	}
}
