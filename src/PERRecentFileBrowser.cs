/*
 * Hosts the recent-files grid: an array controller holding the entries and a collection view
 * showing them, both connected from the nib. The view is made layer-backed with a clear
 * background, and SelectionIndex reads and writes the controller's selection, casting between
 * signed and unsigned indexes.
 */
using System;

using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register ("PERRecentFileBrowser")]
	public class PERRecentFileBrowser : NSView
	{
		#region Private fields

		private string _recentFilefolderPath;

		#endregion

		#region Outlets

		[Outlet]
		public NSArrayController recentFileArrayController { get; set; }

		[Outlet]
		public NSCollectionView recentFilesCollectionView { get; set; }

		#endregion

		#region Public properties

		public nint SelectionIndex 
		{ 
			get { return (nint) recentFileArrayController.SelectionIndex; } 
			set { recentFileArrayController.SelectionIndex = (nuint) value; } 
		}

		public string RecentFileFolderPath 
		{ 
			get { return _recentFilefolderPath; } 
			set { _recentFilefolderPath = value; } 
		}
		#endregion
		#region Public methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Layer-backing has to be switched on before Layer is used, since the view has no
			// layer otherwise.
			WantsLayer = true;
			Layer.BackgroundColor = NSColor.Clear.CGColor;
			recentFilesCollectionView.BackgroundColors = new NSColor[] { NSColor.Clear };
		}

		#endregion

		#region Designated Initializers

		public PERRecentFileBrowser (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public PERRecentFileBrowser (NSCoder coder) : base (coder)
		{

			Initialize ();
		}

		void Initialize ()
		{

		}

		#endregion

		/// <summary>
		/// Disposes both outlets and nulls the references, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (recentFileArrayController != null) {
				recentFileArrayController.Dispose ();
				recentFileArrayController = null;
			}

			if (recentFilesCollectionView != null) {
				recentFilesCollectionView.Dispose ();
				recentFilesCollectionView = null;
			}
		}
	}
}
