/*
 * Shows an about page whose list view holds a single row: a label paired with the app's version
 * number from AppVersion.Version_no.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

using SchoolApp.models;
using SchoolApp.controls;
using SchoolApp.includes;

namespace SchoolApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AS0304 : AsContentPage
    {
        public AS0304 ()
		{
			InitializeComponent ();

            Title = "關於";

            var Resource = new List<ListViewItem>();
            Resource.Add(new ListViewItem { Title = "版本編號", Value = AppVersion.Version_no });
            // Set after InitializeComponent, because lstView1 exists only once the XAML is loaded.
            lstView1.ItemsSource = Resource;
        }
    }
}
