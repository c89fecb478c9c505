/*
 * A scroll view that raises Resized whenever its frame size is set and hands pinch-magnify
 * gestures to the editor's cursor view. The cursor view is looked up through the window's editor
 * controller by a timer 0.1 seconds after construction, so it is only available after that delay.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
namespace PhotoEraser.Mac {
    [Register("ObservableScrollView")]
    public class ObservableScrollView : NSScrollView {
        MainWindow mainWindow;
        CursorView cursorView;
        #region Constructors

        public ObservableScrollView () {
            Initialize ();
        }
        public ObservableScrollView (IntPtr handle) : base (handle) {
            Initialize ();
        }
        [Export("initWithFrame:")]
        public ObservableScrollView (CGRect frameRect) : base (frameRect) {
            Initialize ();
        }

        void Initialize () {
            NSTimer.CreateScheduledTimer (TimeSpan.FromSeconds (0.1), a => {
                var del = (AppDelegate)NSApplication.SharedApplication.Delegate;
                mainWindow = (MainWindow)Window;
                cursorView = mainWindow._editorViewController.selectEraseView._internalSelectEraseController.cursorView;
            });
        }

        #endregion

        #region Public Methods

        public override void SetFrameSize(CGSize newSize) {
            base.SetFrameSize(newSize);
            Resized?.Invoke(this, newSize);
        }

        #endregion

        #region Events

        public event EventHandler<CGSize> Resized;

        #endregion

        #region disable zoom scrollView

        /// <summary>
        /// Drops the cursor rectangle before forwarding the gesture, then adds it back over the
        /// whole bounds with the cursor view's cursor as it stands afterwards.
        /// </summary>
        public override void MagnifyWithEvent (NSEvent theEvent) {
              this.RemoveCursorRect(this.Bounds, cursorView.Cursor);
                cursorView.MagnifyWithEvent(theEvent);
            this.AddCursorRect (this.Bounds,cursorView.Cursor);
        }

        #endregion
    }
}
