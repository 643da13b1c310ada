// Stand-in for the phone's UI thread and MAUI's platform dispatcher: one thread runs every queued
// piece of UI work in order; the app's awaits come back to it through its SynchronizationContext.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace PhoneHost.Platform;

public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
	readonly BlockingCollection<Action> _queue = new();
	readonly Thread _thread;
	int _pending;
	public DateTime LastWork { get; private set; } = DateTime.UtcNow;
	public Action<Exception> OnError { get; set; } = ex => Console.Error.WriteLine("[app error] " + ex);

	public UiThread()
	{
		_thread = new Thread(Loop) { IsBackground = true, Name = "phone-ui" };
		_thread.Start();
	}

	public bool IsCurrent => Thread.CurrentThread == _thread;

	/// <summary>True while queued work waits or runs.</summary>
	public bool Busy => Volatile.Read(ref _pending) > 0;

	void Loop()
	{
		SetSynchronizationContext(this);
		foreach (var work in _queue.GetConsumingEnumerable())
		{
			try { work(); }
			catch (Exception ex) { OnError(ex); }
			finally { LastWork = DateTime.UtcNow; Interlocked.Decrement(ref _pending); }
		}
	}

	/// <summary>
	/// The base SynchronizationContext posts to the thread pool; this queues onto the one UI
	/// thread, in order.
	/// </summary>
	public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

	/// <summary>
	/// The base Send runs on the caller's thread; this runs on the UI thread, blocking the caller
	/// meanwhile.
	/// </summary>
	public override void Send(SendOrPostCallback d, object state)
	{
		if (IsCurrent) d(state);
		else Invoke(() => d(state)).GetAwaiter().GetResult();
	}

	/// <summary>
	/// The base returns a new context; this returns itself.
	/// </summary>
	public override SynchronizationContext CreateCopy() => this;

	void Enqueue(Action work)
	{
		Interlocked.Increment(ref _pending);
		_queue.Add(work);
	}

	/// <summary>Runs the work on the UI thread and hands back its result (awaited work included).</summary>
	public Task<T> Invoke<T>(Func<Task<T>> work)
	{
		var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
		Enqueue(async () =>
		{
			try { done.SetResult(await work()); }
			catch (Exception ex) { done.SetException(ex); }
		});
		return done.Task;
	}

	public Task Invoke(Action work) => Invoke<bool>(() => { work(); return Task.FromResult(true); });

	public Task<T> Invoke<T>(Func<T> work) => Invoke(() => Task.FromResult(work()));

	// IDispatcher / IDispatcherProvider
	public bool IsDispatchRequired => !IsCurrent;

	public bool Dispatch(Action action) { Enqueue(action); return true; }

	public bool DispatchDelayed(TimeSpan delay, Action action)
	{
		Task.Delay(delay).ContinueWith(_ => Enqueue(action), TaskScheduler.Default);
		return true;
	}

	public IDispatcherTimer CreateTimer() => new Timer(this);

	public IDispatcher GetForCurrentThread() => this;

	sealed class Timer(UiThread ui) : IDispatcherTimer
	{
		System.Threading.Timer _timer;
		public TimeSpan Interval { get; set; }
		public bool IsRepeating { get; set; } = true;
		public bool IsRunning => _timer != null;
		public event EventHandler Tick;

		public void Start()
		{
			Stop();
			_timer = new System.Threading.Timer(_ => ui.Dispatch(() =>
			{
				if (!IsRunning) return;
				if (!IsRepeating) Stop();
				Tick?.Invoke(this, EventArgs.Empty);
			}), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
		}

		public void Stop()
		{
			_timer?.Dispose();
			_timer = null;
		}
	}
}
