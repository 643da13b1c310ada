// Stand-in for what a phone's MAUI platform layer gives the app's views at start: the named font
// sizes (Device.GetNamedSize; the sizes Android's FontNamedSizeService falls back to) and the
// animation ticker, which fires on the UI thread as the phone's display does. The phone's pages
// have no handlers, so an animation takes the phone's animation manager where MAUI would find it
// through its view's handler.
using HarmonyLib;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Internals;

namespace PhoneHost.Platform;

static class Rendering
{
	static IAnimationManager _animations;
	static bool _patched;

	public static void Install(UiThread ui)
	{
		DependencyService.Register<IFontNamedSizeService, NamedSizes>();
		_animations = new AnimationManager(new Ticker(ui));
		if (_patched) return;
		_patched = true;
		new Harmony("PhoneHost.Animations").Patch(AccessTools.Method(typeof(Microsoft.Maui.Controls.ViewExtensions), "GetAnimationManager"),
			prefix: new HarmonyMethod(typeof(Rendering), nameof(AnimationManager)));
	}

	static bool AnimationManager(ref IAnimationManager __result)
	{
		__result = _animations;
		return false;
	}

	sealed class NamedSizes : IFontNamedSizeService
	{
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
		{
			NamedSize.Default when typeof(Button).IsAssignableFrom(targetElementType) => 14,
			NamedSize.Default when typeof(Label).IsAssignableFrom(targetElementType) => 12,
			NamedSize.Default when typeof(Editor).IsAssignableFrom(targetElementType) || typeof(Entry).IsAssignableFrom(targetElementType) => 18,
			NamedSize.Default => 14,
			NamedSize.Micro => 10,
			NamedSize.Small or NamedSize.Caption => 12,
			NamedSize.Medium or NamedSize.Header => 14,
			NamedSize.Large => 18,
			NamedSize.Body or NamedSize.Subtitle => 16,
			NamedSize.Title => 24,
			_ => throw new ArgumentOutOfRangeException(nameof(size)),
		};
	}

	/// <summary>Fires about 60 times a second on the UI thread while an animation runs.</summary>
	sealed class Ticker(UiThread ui) : ITicker
	{
		System.Threading.Timer _timer;
		public bool IsRunning => _timer != null;
		public bool SystemEnabled => true;
		public int MaxFps { get; set; } = 60;
		public Action Fire { get; set; }

		public void Start() => _timer ??= new System.Threading.Timer(_ => ui.Dispatch(() => { if (IsRunning) Fire?.Invoke(); }), null, 0, 1000 / MaxFps);

		public void Stop()
		{
			_timer?.Dispose();
			_timer = null;
		}
	}
}
