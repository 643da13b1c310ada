using Plugin.Connectivity;
using Xamarin.Essentials;

namespace SchoolApp.includes
{
    class NetworkCheck
    {
        public static bool IsInternet()
        {
                        
            if (CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
