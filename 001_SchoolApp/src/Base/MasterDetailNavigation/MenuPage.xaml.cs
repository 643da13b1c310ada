/*
 * Builds the side menu page and lets the signed-in user switch location. The constructor exposes
 * three named controls as public fields and sizes the logo and icon from the screen dimensions.
 * Tapping the location button fills a picker with the current user's locations, with the active
 * one preselected. The picker passes its choice to applySelectedResult, which signs in again for
 * that location and refreshes the session and notification counts.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using FreshMvvm;
using Microsoft.AppCenter.Crashes;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Session;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Synchronization;
using Xamarin.Forms;

namespace SchoolApp.Base.MasterDetailNavigation
{
    public partial class MenuPage : ContentPage
    {
        public ListView ListView;
        public StackLayout Location;
        public Label LocationName;

        /// <summary>
        /// Margins scale with screen width; at a width of 360 the logo gets 22.5 left and right and
        /// 15 top and bottom.
        /// </summary>
        double widthMargin = App.ScreenWidth / 16;
        double heightMargin = App.ScreenWidth / 24;

        public MenuPage()
        {
            InitializeComponent();

            ListView = MenuItemsListView;
            Location = LocationStack;
            LocationName = LocationLabel;

            LogoImage.Margin = new Thickness(widthMargin, heightMargin, widthMargin, heightMargin);
            LogoImage.HeightRequest = App.ScreenHeight / 9;
            GridLocationIcon.WidthRequest = App.ScreenWidth / 8;

            NavigationPage.SetHasNavigationBar(this, false);

            LocationButton.Clicked += LocationButton_Clicked;
        }

        void LocationButton_Clicked(object sender, EventArgs e)
        {
            // With no current user or no location list, the button does nothing.
            var locationItems = AccountManager.Instance.CurrentUser?.Locations;

            if (locationItems != null)
            {
                var items = locationItems.Select(x => new ItemModel { ItemID = x.ID, ItemName = x.Name }).ToList();

                // Null when the current location ID matches no item, in which case the picker
                // opens with nothing preselected.
                var selectedItem = items.FirstOrDefault(x => x.ItemID == AccountManager.Instance.CurrentUser?.LocationID);

                var itemPickerModel = new ItemFilterPickerModel();

                itemPickerModel.Init(items, selectedItem, ResourceStrings.ChooseLocation, PickerListIcon.People, ResourceStrings.ChooseLocation, applySelectedResult);

                itemPickerModel.ShowPicker();
            }
        }

        async void applySelectedResult(ItemModel selectedLocation)
        {
            // A null choice, or the location that is already active, skips the sign-in again.
            if (selectedLocation != null && selectedLocation.ItemID != AccountManager.Instance.CurrentUser?.LocationID)
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(ResourceStrings.Loading, MaskType.Black);

                    // The authentication value is captured before SignOut and assigned back
                    // afterwards so SignIn runs with the same one.
                    var user = AccountManager.Instance.CurrentUserAuthentication;
                    await AccountManager.Instance.SignOut();
                    AccountManager.Instance.CurrentUserAuthentication = user;

                    var responseSignIn = await AccountManager.Instance.SignIn(true, selectedLocation.ItemID);

                    if (responseSignIn.Success)
                    {
                        await AccountManager.Instance.SaveUserToSession(true);

                        FreshIOC.Container.Resolve<ISession>()
                            .UpdateNotificationNumbers(true, ConnectionMissingAction.ConnectionMessage);
                    }
                    else
                    {
                        // On a connection error the user is left as is; any other failure signs
                        // out fully and switches the container to the signed-out state.
                        if (!responseSignIn.ConnectionError)
                        {
                            await AccountManager.Instance.SignOut();
                            await (Application.Current.MainPage as CustomMasterDetailNavigationContainer)?.ChangeUserState(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
                finally
                {
                    // Runs on every path, so the loading mask shown above is removed even when an
                    // exception was tracked.
                    UserDialogs.Instance.HideLoading();
                }
            }
        }
    }
}
