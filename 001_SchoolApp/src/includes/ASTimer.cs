/*
 * Repeating timer on MAUI's Device.StartTimer that runs a callback every interval until stopped.
 * Start ties the timer to the current cancellation source, and Stop cancels that source and
 * replaces it, so a later Start begins a fresh timer.
 */
using System;
using System.Threading;

namespace SchoolApp.includes
{
    class ASTimer
    {
        #region Fields
        private readonly TimeSpan _timeSpan;
        private readonly Action _callback;

        private CancellationTokenSource _cancellation;
        #endregion

        #region Constructors

        public ASTimer(TimeSpan timeSpan, Action callback)
        {
            _callback = callback;
            _timeSpan = timeSpan;
            _cancellation = new CancellationTokenSource();
        }
        #endregion

        #region Methods

        public void Start()
        {
            // The lambda keeps this source, so a later Stop, which swaps the field, still cancels
            // this particular timer.
            var cts = _cancellation; // safe copy
            Device.StartTimer(_timeSpan, () =>
            {
                // an accidental calls after cancelation
                if (cts.IsCancellationRequested)
                    return false;

                _callback();

                // Returning false, as the cancellation branch does, ends the timer; any tick after
                // Stop therefore exits without calling back.
                return true; // true for periodic behavior
            });
        }

        /// <summary>
        /// Calling Start twice without Stop runs two timers that share one source; a single Stop
        /// ends both.
        /// </summary>
        public void Stop()
        {
            // exchange prevents race conditions
            Interlocked.Exchange(ref _cancellation, new CancellationTokenSource()).Cancel();
        }
        #endregion
    }
}
