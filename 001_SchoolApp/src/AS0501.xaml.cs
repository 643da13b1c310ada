/*
 * Shows the selected child's main page in a web view, with a title label, choosing the child from
 * App._APPUser.MainChildukey and falling back to the first child when that key is "0". The busy
 * flag is raised when a new child is loaded and cleared once the web view reports navigation. The
 * image button opens the AS0502 popup with this page.
 */
using System;


using SchoolApp.models;
using SchoolApp.controls;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AS0501 : AsContentPage
    {

        public BaseViewModel BVM { get; set; }

        /// <summary>
        /// Holds the ukey currently displayed, so ReLoadThisPage can skip reloading the same child.
        /// </summary>
        public string NowShowingUkey = "";


        public AS0501()
        {
            InitializeComponent();

            this.ImgBtn1.ImageSource = ImageSource.FromResource("SchoolApp.images.account_gray_solid2.png");

            this.BVM = new BaseViewModel();
            this.BindingContext = this.BVM;

            this.ReLoadThisPage();
        }



        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            await Mopups.Services.MopupService.Instance.PushAsync(new AS0502(this));
        }

        private void Webview1_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Clears the busy flag that ReLoadThisPage raises before changing the source.
            this.BVM.IsBusy = false;
        }

        public void ReLoadThisPage()
        {
            // With no children, nothing is loaded and the page keeps its state.
            if (App._APPUser.APPUser_Children.Count > 0)
            {
                if (this.NowShowingUkey == App._APPUser.MainChildukey)
                { return; }

                this.BVM.IsBusy = true;

                // A key of "0" means no child is selected yet, so the first child becomes the main
                // child and is shown.
                if (App._APPUser.MainChildukey == "0")
                {
                    App._APPUser.MainChildukey = App._APPUser.APPUser_Children[0].ukey;
                    this.webview1.Source = App._APPUser.APPUser_Children[0].GetMainUrl();
                    this.LB_Title.Text = App._APPUser.APPUser_Children[0].GetTitleName();
                }
                else
                {
                    // If no child's ukey matches, the source and title stay unchanged.
                    foreach (APPUser_Child apu in App._APPUser.APPUser_Children)
                    {
                        if (App._APPUser.MainChildukey == apu.ukey)
                        {
                            this.webview1.Source = apu.GetMainUrl();
                            this.LB_Title.Text = apu.GetTitleName();
                            break;
                        }
                    }
                }

                // Recording the shown key makes later calls return early until MainChildukey
                // changes.
                this.NowShowingUkey = App._APPUser.MainChildukey;

            }
        }

    }
}
