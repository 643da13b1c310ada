namespace SchoolApp.Base.Helpers
{
	public class SchoolHelper
	{
		/// <summary>
		/// SchoolId starts equal to AppId, so both read 37 unless SchoolId is reassigned.
		/// </summary>
		public static int AppId = 37;
		public static int? SchoolId = AppId;
		public static string OneSignalAppID = "<onesignal-app-id>";
		public SchoolHelper() { }
		/// <summary>
		/// Every StoreAzureHelper instance connects to storage with this connection string. When
		/// SCHOOLAPP_SERVER_URL is set, the server stand-in there holds the blobs (as RestServiceClient).
		/// </summary>
		public static string StorageConnectionString = Environment.GetEnvironmentVariable("SCHOOLAPP_SERVER_URL") is { } server ? $"BlobEndpoint={server}/blob" : "DefaultEndpointsProtocol=https;AccountName=<storage-account-name>;AccountKey=<storage-account-key>;EndpointSuffix=core.windows.net";
		/// <summary>
		/// Bucket of the lesson and workshop photos (StoreImagesHelper).
		/// </summary>
		public static string FirebaseStorageURL = "images-bucket.example";
		
		//For BlobCache
		public static string BlobCacheDBName = "schoolelsavan.db";
		public static string BlobCacheApplicationName = "SchoolAppElsavan";

		//Language File
		public static string DefaultLocale = "uk";
		
		public static bool IsBranded = true;
	}
}
