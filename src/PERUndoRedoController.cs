using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The canvas's image history. Undoes and redoes on the toolbar's and the Edit menu's
	/// notifications, and after every change posts kUpdateUndoRedoBtnStateNotification and keeps the
	/// Edit menu's items enabled like the toolbar buttons.
	/// </summary>
	public class PERUndoRedoController
	{
		public static string kUpdateUndoRedoBtnStateNotification = "UpdateUndoRedoBtnStateNotification";

		static PERUndoRedoController _sharedObject;

		public static PERUndoRedoController sharedObject()
		{
			if (_sharedObject == null)
				_sharedObject = new PERUndoRedoController();
			return _sharedObject;
		}

		readonly Stack<CGImage> _undoImages = new Stack<CGImage>();
		readonly Stack<CGImage> _redoImages = new Stack<CGImage>();

		PERUndoRedoController()
		{
			foreach (var name in new[] { MainWindow.kUndoTappedNotification, "UndoNotification" })
				NSNotificationCenter.DefaultCenter.AddObserver(new NSString(name), notification => Step(_undoImages, _redoImages));
			foreach (var name in new[] { MainWindow.kRedoTappedNotification, "RedoNotification" })
				NSNotificationCenter.DefaultCenter.AddObserver(new NSString(name), notification => Step(_redoImages, _undoImages));
		}

		public bool CanUndo()
		{
			return _undoImages.Count > 0;
		}

		public bool CanRedo()
		{
			return _redoImages.Count > 0;
		}

		/// <summary>
		/// Keeps the image an edit is about to replace; what could be redone is forgotten.
		/// </summary>
		public void AddUndoState(CGImage image)
		{
			_undoImages.Push(image);
			_redoImages.Clear();
			StateChanged();
		}

		public void Reset()
		{
			_undoImages.Clear();
			_redoImages.Clear();
			StateChanged();
		}

		/// <summary>
		/// Shows the image on top of from, keeping the current one in to; the image counts as
		/// modified while there is something to undo.
		/// </summary>
		void Step(Stack<CGImage> from, Stack<CGImage> to)
		{
			if (from.Count == 0)
				return;
			var canvas = PERImageDrawingView.sharedObject();
			to.Push(canvas.Image);
			canvas.Image = from.Pop();
			canvas.setIsModified(CanUndo());
			StateChanged();
		}

		void StateChanged()
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateUndoRedoBtnStateNotification, null);
			var appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
			if (appDelegate?.menuButtonUndo != null)
			{
				appDelegate.menuButtonUndo.Enabled = CanUndo();
				appDelegate.menuButtonRedo.Enabled = CanRedo();
			}
		}
	}
}
