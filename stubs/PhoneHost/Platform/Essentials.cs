// Stand-in for the phone's Essentials services. MAUI's plain net10.0 target throws for these; the
// phone sets its own through MAUI's internal SetDefault/SetCurrent hooks. Preferences and secure
// storage are kept as JSON files in the phone's data folder; pictures are picked from its Pictures
// folder; addresses opened in the browser or launcher are recorded.
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace PhoneHost.Platform;

public sealed class Essentials : IPreferences, ISecureStorage, IFileSystem, IConnectivity, IBrowser, ILauncher,
	IMediaPicker, IDeviceInfo, IDeviceDisplay, IClipboard, IShare, IFilePicker, IWebAuthenticator
{
	readonly string _folder;
	readonly JsonStore _preferences, _secure;
	bool _online;

	public Essentials(string folder, bool online)
	{
		_folder = Directory.CreateDirectory(folder).FullName;
		_preferences = new JsonStore(Path.Combine(_folder, "preferences.json"));
		// Secure storage is a plain JSON file here, unlike MAUI's SecureStorage, which keeps its
		// values in the platform's keychain or keystore.
		_secure = new JsonStore(Path.Combine(_folder, "securestorage.json"));
		_online = online;
	}

	/// <summary>Addresses the app opened (browser, launcher, share), oldest first.</summary>
	public List<string> Opened { get; } = new();
	public event Action<string> AddressOpened;

	/// <summary>Sets these services into MAUI's static Essentials classes.</summary>
	public void Install(UiThread ui)
	{
		Hook(typeof(Preferences), "SetDefault", this);
		Hook(typeof(SecureStorage), "SetDefault", this);
		Hook(typeof(FileSystem), "SetCurrent", this);
		Hook(typeof(Connectivity), "SetCurrent", this);
		Hook(typeof(Browser), "SetDefault", this);
		Hook(typeof(Launcher), "SetDefault", this);
		Hook(typeof(MediaPicker), "SetDefault", this);
		Hook(typeof(DeviceInfo), "SetCurrent", this);
		Hook(typeof(DeviceDisplay), "SetCurrent", this);
		Hook(typeof(Clipboard), "SetDefault", this);
		Hook(typeof(Share), "SetDefault", this);
		Hook(typeof(FilePicker), "SetDefault", this);
		Hook(typeof(WebAuthenticator), "SetDefault", this);
		// The gallery (NativeMedia): the photos of the Pictures folder and the videos of Movies, newest first; none = cancelled.
		NativeMedia.MediaGallery.PickHandler = (request, _) => Task.FromResult<IEnumerable<string>>(request.Types.Distinct()
			.SelectMany(t => new DirectoryInfo(Folder(t == NativeMedia.MediaFileType.Video ? "Movies" : "Pictures")).GetFiles())
			.OrderByDescending(f => f.LastWriteTimeUtc).Select(f => f.FullName).ToList() is { Count: > 0 } paths ? paths : null);
		Hook(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => ui.IsCurrent), new Action<Action>(a => ui.Dispatch(a)));
		// Permissions have no hook: the user of this phone grants each one the app asks for.
		if (_patched) return;
		_patched = true;
		var harmony = new Harmony("PhoneHost.Permissions");
		var permission = typeof(Permissions.BasePlatformPermission);
		harmony.Patch(permission.GetMethod(nameof(Permissions.BasePlatformPermission.CheckStatusAsync)), prefix: new HarmonyMethod(typeof(Essentials), nameof(Granted)));
		harmony.Patch(permission.GetMethod(nameof(Permissions.BasePlatformPermission.RequestAsync)), prefix: new HarmonyMethod(typeof(Essentials), nameof(Granted)));
		harmony.Patch(permission.GetMethod(nameof(Permissions.BasePlatformPermission.ShouldShowRationale)), prefix: new HarmonyMethod(typeof(Essentials), nameof(NoRationale)));
		harmony.Patch(permission.GetMethod(nameof(Permissions.BasePlatformPermission.EnsureDeclared)), prefix: new HarmonyMethod(typeof(Essentials), nameof(Declared)));
		// A picked file (FileResult) opens from the phone's disk.
		harmony.Patch(typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public), prefix: new HarmonyMethod(typeof(Essentials), nameof(OpenRead)));
	}

	static bool _patched;
	/// <summary>
	/// Every permission check and request answers Granted without a prompt, unlike MAUI, which asks
	/// the user and can report Denied.
	/// </summary>
	static bool Granted(ref Task<PermissionStatus> __result) { __result = Task.FromResult(PermissionStatus.Granted); return false; }
	static bool NoRationale(ref bool __result) { __result = false; return false; }
	static bool Declared() => false;
	static bool OpenRead(FileBase __instance, ref Task<Stream> __result) { __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath)); return false; }

	static void Hook(Type type, string name, params object[] args) =>
		type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, args);

	void Record(string address)
	{
		lock (Opened) Opened.Add(address);
		AddressOpened?.Invoke(address);
	}

	string Folder(string name) => Directory.CreateDirectory(Path.Combine(_folder, name)).FullName;

	// Connectivity: switchable
	public bool Online
	{
		get => _online;
		set
		{
			if (_online == value) return;
			_online = value;
			ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
		}
	}
	public NetworkAccess NetworkAccess => _online ? NetworkAccess.Internet : NetworkAccess.None;
	public IEnumerable<ConnectionProfile> ConnectionProfiles => _online ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();
	public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

	// Preferences
	static string PrefKey(string key, string sharedName) => (sharedName ?? "") + "/" + key;
	public bool ContainsKey(string key, string sharedName = null) => _preferences.Get(PrefKey(key, sharedName)) != null;
	public void Remove(string key, string sharedName = null) => _preferences.Set(PrefKey(key, sharedName), null);
	public void Clear(string sharedName = null) => _preferences.RemoveWhere(k => k.StartsWith((sharedName ?? "") + "/"));
	public void Set<T>(string key, T value, string sharedName = null) =>
		_preferences.Set(PrefKey(key, sharedName), value == null ? null : JsonSerializer.Serialize(value));
	/// <summary>
	/// Any JSON-serializable T is stored here, while MAUI's Preferences accepts only a fixed set of
	/// simple types and throws NotSupportedException for others.
	/// </summary>
	public T Get<T>(string key, T defaultValue, string sharedName = null)
	{
		var json = _preferences.Get(PrefKey(key, sharedName));
		return json == null ? defaultValue : JsonSerializer.Deserialize<T>(json);
	}

	// SecureStorage
	public Task<string> GetAsync(string key) => Task.FromResult(_secure.Get(key));
	public Task SetAsync(string key, string value) { _secure.Set(key, value); return Task.CompletedTask; }
	bool ISecureStorage.Remove(string key) { var had = _secure.Get(key) != null; _secure.Set(key, null); return had; }
	public void RemoveAll() => _secure.RemoveWhere(_ => true);

	// FileSystem
	public string CacheDirectory => Folder("Cache");
	public string AppDataDirectory => Folder("AppData");
	public Task<Stream> OpenAppPackageFileAsync(string filename) =>
		Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
	public Task<bool> AppPackageFileExistsAsync(string filename) =>
		Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

	// Browser, Launcher, Share: the address is recorded
	public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { Record(uri.ToString()); return Task.FromResult(true); }
	/// <summary>
	/// Any absolute address counts as openable here, while MAUI's Launcher asks the platform
	/// whether an installed app handles it.
	/// </summary>
	public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri.IsAbsoluteUri);
	/// <summary>
	/// Nothing opens: the address is recorded and true returned, where MAUI hands it to the browser
	/// or another app.
	/// </summary>
	public Task<bool> OpenAsync(Uri uri) { Record(uri.ToString()); return Task.FromResult(true); }
	public Task<bool> OpenAsync(OpenFileRequest request) { Record(request.File.FullPath); return Task.FromResult(true); }
	public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
	public Task RequestAsync(ShareTextRequest request) { Record(request.Uri ?? request.Text); return Task.CompletedTask; }
	public Task RequestAsync(ShareFileRequest request) { Record(request.File.FullPath); return Task.CompletedTask; }
	public Task RequestAsync(ShareMultipleFilesRequest request) { request.Files.ForEach(f => Record(f.FullPath)); return Task.CompletedTask; }

	// WebAuthenticator: the sign-in page asks for the account's e-mail (a prompt on the phone), then the sign-in
	// service answers with a redirect to the app's callback. The server stand-in (SCHOOLAPP_SERVER_URL) serves
	// the address's path in place of its host.
	internal Func<string, Task<string>> Ask;

	public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options) => AuthenticateAsync(options, default);

	/// <summary>
	/// No browser opens, unlike MAUI, which shows the page and waits for the callback: the e-mail
	/// comes from a prompt and one GET goes out without redirects; a missing e-mail or service
	/// address, or a Location not on the callback scheme, ends as TaskCanceledException.
	/// </summary>
	public async Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options, CancellationToken cancellationToken)
	{
		Record(options.Url.ToString());
		var email = await Ask("Sign in: " + options.Url.Host + options.Url.AbsolutePath);
		var service = Environment.GetEnvironmentVariable("SCHOOLAPP_SERVER_URL");
		if (string.IsNullOrEmpty(email) || service == null) throw new TaskCanceledException();
		using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
		var answer = await http.GetAsync(service.TrimEnd('/') + options.Url.AbsolutePath + "?email=" + Uri.EscapeDataString(email), cancellationToken);
		if (answer.Headers.Location is not { } back || back.Scheme != options.CallbackUrl.Scheme) throw new TaskCanceledException();
		return new WebAuthenticatorResult(back);
	}

	// MediaPicker and FilePicker: the phone's Pictures, Movies and Documents folders; nothing there = cancelled
	static FileResult Newest(string folder) =>
		new DirectoryInfo(folder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).Select(f => new FileResult(f.FullName)).FirstOrDefault();
	static List<FileResult> All(string folder) => new DirectoryInfo(folder).GetFiles().Select(f => new FileResult(f.FullName)).ToList();
	public bool IsCaptureSupported => false;
	/// <summary>
	/// The newest file is returned without the user choosing, unlike MAUI's picker screen; an empty
	/// folder gives null, as a cancelled pick does in MAUI.
	/// </summary>
	public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Newest(Folder("Pictures")));
	public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => Task.FromResult(All(Folder("Pictures")));
	public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => throw new FeatureNotSupportedException();
	public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult(Newest(Folder("Movies")));
	public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(All(Folder("Movies")));
	public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => throw new FeatureNotSupportedException();
	public Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult(Newest(Folder("Documents")));
	public Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) => Task.FromResult<IEnumerable<FileResult>>(All(Folder("Documents")));

	// Clipboard
	string _clip;
	public bool HasText => _clip != null;
	/// <summary>
	/// The text lives only in this instance, not in the system clipboard that MAUI uses.
	/// </summary>
	public Task SetTextAsync(string text) { _clip = text; ClipboardContentChanged?.Invoke(this, EventArgs.Empty); return Task.CompletedTask; }
	public Task<string> GetTextAsync() => Task.FromResult(_clip);
	public event EventHandler<EventArgs> ClipboardContentChanged;

	// DeviceInfo and DeviceDisplay: an Android phone
	public string Model => "PhoneHost";
	public string Manufacturer => "SchoolApp";
	public string Name => "phone";
	public string VersionString => "14";
	public Version Version => new(14, 0);
	public DevicePlatform Platform => DevicePlatform.Android;
	public DeviceIdiom Idiom => DeviceIdiom.Phone;
	public DeviceType DeviceType => DeviceType.Virtual;
	public bool KeepScreenOn { get; set; }
	/// <summary>
	/// A fixed 1080 by 2340 portrait screen at density 2.75, unlike MAUI, which reports the real
	/// screen; MainDisplayInfoChanged is never raised here.
	/// </summary>
	public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
	public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

	sealed class JsonStore(string path)
	{
		Dictionary<string, string> _values = File.Exists(path)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();

		public string Get(string key) { lock (this) return _values.GetValueOrDefault(key); }

		public void Set(string key, string value)
		{
			lock (this)
			{
				if (value == null) _values.Remove(key); else _values[key] = value;
				File.WriteAllText(path, JsonSerializer.Serialize(_values));
			}
		}

		public void RemoveWhere(Func<string, bool> match)
		{
			lock (this)
			{
				foreach (var key in _values.Keys.Where(match).ToList()) _values.Remove(key);
				File.WriteAllText(path, JsonSerializer.Serialize(_values));
			}
		}
	}
}
