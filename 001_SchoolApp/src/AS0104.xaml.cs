/*
 * A page that shows a caller-supplied message in Label1 and pops itself off the navigation stack
 * when its back button is tapped.
 */
namespace SchoolApp
{
    using SchoolApp.controls;
    using System;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0104 : AsContentPage
    {
        public AS0104()
        {
            InitializeComponent ();
        }

        public AS0104 (string Msg)
        {
            InitializeComponent ();
            // Set after InitializeComponent, since Label1 exists only once the XAML has loaded.
            Label1.Text = Msg;
        }

        void Button_back(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
