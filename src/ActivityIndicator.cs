/*
 * Overlay view that shows a centred spinning indicator and, while interactionEnabled is false,
 * lets clicks fall through to the views beneath it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("ActivityIndicator")]
	public class ActivityIndicator : NSView
	{
		
		public bool interactionEnabled;

		public NSProgressIndicator progressIndicator;
		#region Constructors

		public ActivityIndicator(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		public ActivityIndicator()
		{
			Initialize();
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// The handle constructor has already run Initialize for a view from a nib.
			if (progressIndicator == null)
				Initialize();
		}

		// Shared initialization code
		private void Initialize()
		{
			WantsLayer = true;

			// Indeterminate, so the 0 to 100 range set below has no visible effect while it spins.
			progressIndicator = new NSProgressIndicator();
			progressIndicator.Style = NSProgressIndicatorStyle.Spinning;
			progressIndicator.Indeterminate = true;
			progressIndicator.MinValue = 0;
			progressIndicator.MaxValue = 100;
			progressIndicator.DoubleValue = 0;
			AddSubview(progressIndicator);
		}
		#endregion

		public override CGRect Frame
		{
			get
			{
				return base.Frame;
			}
			set
			{
				base.Frame = value;
				// Keeps the 50-point spinner centred: a 200 by 100 frame places it at (75, 25).
				progressIndicator.Frame = new CGRect (value.Size.Width/2 - 25, value.Size.Height/2 - 25, 50 , 50);
			}
		}

		public void startAnimation()
		{
			progressIndicator.StartAnimation (null);
		}

		public override void RemoveFromSuperview()
		{
			progressIndicator.StopAnimation (null);
			base.RemoveFromSuperview ();
		}

        #region Interaction Methods
        /// <summary>
        /// When hit testing does return this view, these empty handlers consume the mouse events
        /// instead of passing them on.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
		{

		}

		public override void MouseDragged(NSEvent theEvent)
		{
			
		}

		public override void MouseUp(NSEvent theEvent)
		{
			
		}
        #endregion

        #region HitTest Method
        public override NSView HitTest(CGPoint aPoint)
		{
			// Returning null makes this view and its subviews invisible to clicks, so a click goes
			// to whatever lies below.
			if (!interactionEnabled)
				return null;

			return base.HitTest (aPoint);
		}
        #endregion
    }
}
