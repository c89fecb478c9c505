/*
 * Transparent overlay that passes mouse and magnify events on to the editor's cursor view and
 * keeps that view's cursor shown over its bounds. The cursor view is looked up through the main
 * window shortly after construction, and until then events are dropped. Hiding this view shows the
 * cursor view, and showing it hides it.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace PhotoEraser.Mac
{
    [Register("EventView")]
    public class EventView : NSView
    {
        private NSTrackingArea _trackingArea;

        private MainWindow mainWindow;

		private CursorView cursorView;

        #region Constructors
        public EventView (IntPtr handle) : base(handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public EventView (NSCoder coder) : base(coder)
		{
			Initialize ();
		}

		[Export ("initWithFrame:")]
		public EventView (CGRect frameRect) : base(frameRect)
		{
			Initialize ();
		}

		public EventView ()
		{
			Initialize ();
		}

		// Shared initialization code
        private void Initialize()
        {
			// Deferred by 0.1 s because Window is not yet set while the view is being constructed.
			NSTimer.CreateScheduledTimer(TimeSpan.FromSeconds (.1), (NSTimer a) => {
				var appDelegate = (AppDelegate)NSApplication.SharedApplication.Delegate;
				mainWindow = (MainWindow)Window;
				cursorView = mainWindow?._editorViewController.selectEraseView._internalSelectEraseController.cursorView;
			});
		}
        #endregion

        public override bool Hidden
        {
            get
            {
                return base.Hidden;
            }
            set
            {
                if(cursorView != null)
                {
                    cursorView.Hidden = !value;
                }
                base.Hidden = value;
            }
        }



        public override void UpdateTrackingAreas()
        {
            base.UpdateTrackingAreas();
            if (_trackingArea != null)
            {
                // The old area is removed so only one area, matching the current Bounds after a
                // resize, delivers events.
                RemoveTrackingArea(_trackingArea);
            }
            // ActiveInKeyWindow limits these events to times when the window is key.
            _trackingArea = new NSTrackingArea(Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveInKeyWindow, this, null);
            AddTrackingArea(_trackingArea);
        }

        // Until the timer finds the cursor view, or while the view has no window, events are
        // dropped.
        public override void MouseEntered(NSEvent theEvent)
        {
            if (cursorView == null)
                return;
            // The cursor rect is added on entry and removed on exit with the same Bounds and
            // cursor, so the pair stays matched.
            AddCursorRect(Bounds, cursorView.Cursor);
            cursorView.MouseEntered(theEvent);
        }

        public override void MouseDragged(NSEvent theEvent)
        {
            cursorView?.MouseDragged(theEvent);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            cursorView?.MouseMoved(theEvent);
        }

        public override void MouseExited(NSEvent theEvent)
        {
            if (cursorView == null)
                return;
            RemoveCursorRect(Bounds, cursorView.Cursor);
            cursorView.MouseExited(theEvent);
        }

        public override void MouseDown(NSEvent theEvent)
        {
            cursorView?.MouseDown(theEvent);
        }

        public override void MouseUp(NSEvent theEvent)
        {
            cursorView?.MouseUp(theEvent);
        }

		public override void MagnifyWithEvent (NSEvent theEvent)
		{
			if (cursorView == null)
				return;
			// Removed and re-added around the call so the rect uses the cursor the cursor view
			// holds after handling the gesture.
			RemoveCursorRect(Bounds, cursorView.Cursor);
			cursorView.MagnifyWithEvent (theEvent);
			AddCursorRect (Bounds, cursorView.Cursor);
		}
	}
}
