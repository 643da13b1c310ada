/*
 * Builds a tabbed message page with one tab per child of the current app user, each produced by
 * AS0402.AS0402Async, using gray bar colors and a white selected tab.
 */
using SchoolApp.models;
using SchoolApp.controls;
using SchoolApp.includes;

namespace SchoolApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AS0401 : TabbedPage
    {
		public AS0401 ()
		{
			InitializeComponent ();

            Title = "訊息";

            // Only on iOS is the bar text color set.
            if (Device.RuntimePlatform == Device.iOS)
            {
                BarTextColor = Color.FromRgb(77, 77, 77);
            }
            BarBackgroundColor = Color.FromRgb(179, 179, 179);
            SelectedTabColor = Colors.White;
            UnselectedTabColor = Color.FromRgb(77, 77, 77);

            // 产生子画面
            foreach (var obj in App._APPUser.APPUser_Children)
            {
            	// Tabs follow the order of APPUser_Children, and an empty list leaves the page
            	// without tabs.
            	Children.Add(AS0402.AS0402Async(obj));
            }
        }
	}
}
