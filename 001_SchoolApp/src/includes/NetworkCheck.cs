/*
 * Reports whether the device currently has internet access.
 */
using Microsoft.Maui.Networking;

namespace SchoolApp.includes
{
    class NetworkCheck
    {
        public static bool IsInternet()
        {
                        
            // Only full Internet access returns true; limited, local-only, unknown or no access
            // all return false.
            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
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
