/*
 * Shows a folder's images as a collection bound to an array controller of FileBrowserModel items,
 * and lets the arrow keys step through them. A key press reads the main window's selected image
 * and finds its index with selectedIndexFromPath. It then moves one item with wrap-around, has the
 * window select that file, and scrolls the item into view. selectedIndexFromPath also rewrites
 * every item's selected flag, so it changes state as well as reading it.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using MobileCoreServices;
using System.Linq;
namespace PhotoEraser.Mac
{
	[Register ("FileBrowserView")]
	public partial class FileBrowserView : NSView
	{
		#region - Variables
		private string _folderPath;
		#endregion

		#region - Public Property
		public nint SelectionIndex { 
			get{ return (nint)fileArrayController.SelectionIndex;} 
			set{ fileArrayController.SelectionIndex =(nuint) value;}
		}

		public string folderPath { 
			get { return _folderPath; } 
			set { _folderPath = value; }
		}
		#endregion

		#region - Constructors
		// Called when created from unmanaged code
		public FileBrowserView (IntPtr handle) : base (handle)
		{
			// Note: this .ctor should not contain any initialization logic.
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FileBrowserView (NSCoder coder) : base (coder)
		{
			// Note: this .ctor should not contain any initialization logic.
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion
		#region - Public overriden Method

		public override bool PerformKeyEquivalent (NSEvent theEvent)
		{
			var handled = false;
			// Only key-down events while the collection view is first responder are handled;
			// anything else returns false.
			if ( Window.FirstResponder is NSCollectionView && theEvent.Type == NSEventType.KeyDown)
			{
				var pressedKeyCode = theEvent.KeyCode;
				var fileArray = (fileArrayController.Content as NSArray);
				var imageIndex = 0;
				if (fileArray != null && fileArray.Count > 0) {
					var window = (MainWindow)Window;
					imageIndex = selectedIndexFromPath (window.selectedImageURL.Path);
					if (pressedKeyCode == 0x7C) { //right arrow
						imageIndex += 1;
						// With 3 items, index 2 plus one is 3, which exceeds 2, so it wraps to 0.
						if (imageIndex > (int)fileArray.Count -1){
							imageIndex = 0;
						}
						var modal = fileArray.GetItem<FileBrowserModel> ((nuint)imageIndex);
						window.SetSelectedImage (new NSUrl (modal.filePath));
						handled = true;
					} else if (pressedKeyCode == 0x7B) { //left arrow
						imageIndex -= 1;
						if ( imageIndex < 0){
							imageIndex = (int)fileArray.Count -1;
						}
						var modal = fileArray.GetItem<FileBrowserModel> ((nuint)imageIndex);
						window.SetSelectedImage (new NSUrl (modal.filePath));
						handled = true;
					}
					// Runs for any key once the array is non-empty, so an unhandled key still
					// scrolls to the current item.
					scrollToItemAtIndex (imageIndex);
				}
			}
			return handled;
		}


		#endregion
		#region - Public Methods

		public int selectedIndexFromPath (string selectedPath)
		{
			var fileArray = (fileArrayController.Content as NSArray);
			var selectedIndex = 0;
			for (nuint i = 0; i < fileArray.Count; i++) {
				var modal = fileArray.GetItem<FileBrowserModel> (i);
				// With no matching path, every flag ends false and 0 is returned.
				if (NSUrl.FromString(modal.filePath).Path.Equals(selectedPath)) {
					modal.selected = true;
					selectedIndex = (int)i;
				} else {
					modal.selected = false;
				}
			}
			return selectedIndex;
		}

		public void scrollToItemAtIndex (int index)
		{
			// Assumes one row of equal-width items: width 100 and index 5 put the item at x 500,
			// past a visible rect from 0 wide 400, so it scrolls to x 300.
			nfloat itemWidth = fileCollectionView.MinItemSize.Width;
			CGPoint point = new CGPoint (itemWidth * index, 0);
			CGRect frame = fileCollectionView.VisibleRect ();
			if (point.X < frame.X || point.X + itemWidth > (frame.X + frame.Width)) {
				point.X = point.X - frame.Width / 2;
				fileCollectionView.ScrollPoint (point);
			}
		}
		#endregion
	}
}
