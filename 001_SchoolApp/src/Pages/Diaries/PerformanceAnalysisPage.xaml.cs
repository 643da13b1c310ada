/*
 * Turns a list of diary marks into a pixel height that fits the marks wrapped into rows, scaled
 * from the screen width; only the forward conversion is supported.
 */
using System.Globalization;

using CommunityToolkit.Maui.Behaviors;

using Newtonsoft.Json;

using SchoolApp.Models;
using SchoolApp.Shared;
using SchoolApp.Shared.Helpers;

using Syncfusion.Maui.Scheduler;

namespace SchoolApp.Pages.Diaries;
public class MarksHeightConverter : IValueConverter {
	/// <summary>
	/// Read once from the current thread's UI culture and cached.
	/// </summary>
	private static DateTimeFormatInfo _DateTimeFormat;
	public static DateTimeFormatInfo DateTimeFormat {
		get {
			if (_DateTimeFormat == null) {
				_DateTimeFormat = Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
			}
			return _DateTimeFormat;
		}
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
		var markWidth = App.ScreenWidth / 40;
		int markHeight = markWidth * 3;

		if (value is List<PupilDisciplineDiaryMark> marks) {
			if (marks.Count > 1) {
				var height = App.ScreenWidth / 2 - 8 - 10;
				var width = markWidth * 4 + 8;
				var widthCount = height / width;
				// With ScreenWidth 400, a 182 span and 48-wide slots fit 3 per row, so 7 marks
				// need 3 rows and the result is 3 * 46 = 138.
				var heightCount = (marks.Count + widthCount - 1) / widthCount;
				return heightCount > 0 ? heightCount * (markHeight + 16) : markHeight + 16;
			} else {
				return markHeight + 16;
			}
		}
		// Any value that is not a mark list gets one row's height.
		return markHeight + 16;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
		throw new NotSupportedException();
	}
}
