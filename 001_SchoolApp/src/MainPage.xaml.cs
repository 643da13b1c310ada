/*
 * Builds the app's three-tab shell, with each tab's page inside its own navigation stack, and
 * resets a tab whenever the user switches to it. The constructor adds the tabs in a fixed order,
 * and tabChanged relies on that order because it picks its action by the current page's index.
 * Index 0 pops to the root and runs the refresh command of the ListView named lstView1. Index 1
 * pops to the root and asks the AS0501 page to reload, and index 2 only pops to the root.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SchoolApp.controls;

namespace SchoolApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : AsTabbedPage
    {
        public MainPage()
        {
            InitializeComponent();

            // On Android the icon loads as an embedded resource by its full resource name; other
            // platforms take the bare file name from their own image assets.
            Children.Add(new AsNavigationPage(new AS0404())
            {
                IconImageSource = (Device.RuntimePlatform == "Android") ? ImageSource.FromResource("SchoolApp.images.message.png") : "message.png",
                Title = "訊息"
            });

            Children.Add(new AsNavigationPage(new AS0501())
            {
                IconImageSource = (Device.RuntimePlatform == "Android") ? ImageSource.FromResource("SchoolApp.images.main_menu.png") : "main_menu.png",
                Title = "選單"
            });

            Children.Add(new AsNavigationPage(new AS0301())
            {
                IconImageSource = (Device.RuntimePlatform == "Android") ?ImageSource.FromResource("SchoolApp.images.setting.png") : "setting.png",
                Title = "管理"
            });

            BarBackgroundColor = Color.White;
            // The handler is subscribed only after all three tabs are added, so the index lookups
            // in tabChanged can reach every child.
            CurrentPageChanged += tabChanged;
        }

        protected void tabChanged(object sender, EventArgs args) {
            switch (Children.IndexOf(this.CurrentPage)){
                case 0:
                    var _0numpage = (AsNavigationPage)this.Children[0];
                        
                        _0numpage.PopToRootAsync();
                        
                    // The tab's root page must declare a ListView named lstView1 with a
                    // RefreshCommand; executing that command with a null parameter makes the list
                    // reload.
                    var _0numview = (ListView)((Element)(this.Children[0] as AsNavigationPage).CurrentPage).FindByName("lstView1");
                    
                        _0numview.RefreshCommand.Execute(null);
                    
                    break;
                case 1:
                    var _page1numpage = (AsNavigationPage)this.Children[1];
                        _page1numpage.PopToRootAsync();
                        
                        var _page1 = (AS0501)(this.Children[1] as AsNavigationPage).CurrentPage;
                    
                        _page1.ReLoadThisPage();

                    break;
                case 2:
                    var _2numpage = (AsNavigationPage)this.Children[2];
                    _2numpage.PopToRootAsync();
                    
                    break;
                default:
                    break;

            }
        }

        protected override bool OnBackButtonPressed() {
            // Returning true marks the hardware back press as handled, so pressing back never
            // leaves or closes this tabbed page.
            return true;
        }

        private async void lo() {
            var result = await DisplayAlert("關閉應用", "您將要關閉本應用,確定要關閉嗎？", "關閉", "不關閉");
            if (result) {
                DependencyService.Get<SchoolApp.models.IAppExit>().Exit();
            }
        }
    }
}
