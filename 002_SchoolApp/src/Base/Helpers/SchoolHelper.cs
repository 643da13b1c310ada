/*
 * Static settings shared across the app: the school id and storage bucket used for image paths,
 * plus per-platform App Center keys.
 */
namespace SchoolApp.Base.Helpers
{
    public class SchoolHelper
	{
        public SchoolHelper() { }
        public static int SchoolId = 2;
		public static string FirebaseStorageURL = "images-bucket.example";
        public static string AppCenterAndroid = "APPCENTER_ANDROID_APP_SECRET";
        public static string AppCenterIOS = "APPCENTER_IOS_APP_SECRET";
    }
}
