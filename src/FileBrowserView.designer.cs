// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using System.Linq;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	partial class FileBrowserView
	{
		[Outlet]
		public AppKit.NSArrayController fileArrayController { get; set; }

		[Outlet]
		public AppKit.NSCollectionView fileCollectionView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (fileArrayController != null) {
				fileArrayController.Dispose ();
				fileArrayController = null;
			}

			if (fileCollectionView != null) {
				fileCollectionView.Dispose ();
				fileCollectionView = null;
			}
		}
	}
}
