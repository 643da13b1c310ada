using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace SchoolApp.Tests;

/// <summary>
/// The school server stand-in (stubs/SchoolServer) on a loopback port. The app reads its server
/// address once per process, so the port is chosen once; each test starts the server afresh from
/// its seed data.
/// </summary>
public static class Server
{
	static Process _process;

	public static int Port { get; } = FreePort();
	public static string Url => "http://127.0.0.1:" + Port;

	/// <summary>Stops a running server and starts a new one with the seed data.</summary>
	public static async Task StartAsync()
	{
		Stop();
		var folder = AppContext.BaseDirectory;
		var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(folder, "SchoolServer.dll"), Port.ToString(), Path.Combine(folder, "seed.json") })
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		_process = Process.Start(start);
		_process.OutputDataReceived += (_, _) => { };
		_process.ErrorDataReceived += (_, _) => { };
		_process.BeginOutputReadLine();
		_process.BeginErrorReadLine();
		AppDomain.CurrentDomain.ProcessExit += (_, _) => Stop();
		using var http = new HttpClient();
		for (var i = 0; i < 200; i++)
		{
			try
			{
				if ((await http.GetAsync(Url + "/api/Init/Availability")).IsSuccessStatusCode) return;
			}
			catch (HttpRequestException)
			{
			}
			await Task.Delay(50);
		}
		throw new TimeoutException("the school server did not start");
	}

	/// <summary>Stops the running server: its port refuses connections.</summary>
	public static void Stop()
	{
		if (_process is { HasExited: false }) _process.Kill(true);
		_process?.WaitForExit();
		_process = null;
	}

	static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
