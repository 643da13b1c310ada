// The phone stand-in's console: starts SchoolApp as a phone would and reads commands from standard
// input. PHONE_DATA names the phone's data folder; PHONE_NETWORK=off starts it without network.
using PhoneHost.Platform;

var data = Environment.GetEnvironmentVariable("PHONE_DATA")
	?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".schoolapp-phone");
var online = Environment.GetEnvironmentVariable("PHONE_NETWORK") != "off";
var phone = await Phone.StartAsync(SchoolApp.MauiProgram.CreateMauiApp, data, online);
phone.Device.AddressOpened += address => Console.WriteLine("[opened] " + address);
Console.WriteLine("[push subscription] " + OneSignalSDK.DotNet.OneSignal.User.PushSubscription.Id);
Console.Write(await phone.ShowAsync());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
	Console.Write(await phone.DoAsync(line));
