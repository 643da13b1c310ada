/*
 * Android scale-gesture listener that turns each OnScale callback into a Pinch event. The event
 * carries the detector's scale factor, its in-progress flag and its time delta as a TimeSpan.
 * PinchEventArgs is the plain payload.
 */
using System;

using Android.Graphics;
using Android.Views;
using Android.Widget;


namespace SchoolApp.Droid.Renderers
{
    public class DroidGestureViewScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        public event EventHandler<PinchEventArgs> Pinch;
		
		public override bool OnScale(ScaleGestureDetector detector)
		{
			Pinch?.Invoke(this, new PinchEventArgs()
			              {
			              	ScaleFactor = detector.ScaleFactor,
                            InProgress = detector.IsInProgress,
			              	GestureTime = TimeSpan.FromMilliseconds(detector.TimeDelta)
			              });
			// Returning true marks the event as handled, so each ScaleFactor is relative to the
			// previous OnScale call rather than accumulated. This holds even when Pinch has no
			// subscribers.
			return true;
		}
	}
	
	public class PinchEventArgs : EventArgs
	{
		public float ScaleFactor
		{
			get;
			set;
		}
		public Boolean InProgress
		{
			get;
			set;
		}
		public TimeSpan GestureTime
		{
			get;
			set;
		}
	}
}
