using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The recent files browser's item prototype, with no outlets or behaviour; it has only the
	/// unmanaged-handle constructor.
	/// </summary>
	[Register ("RecentFileBrowserItemController")]
	public class RecentFileBrowserItemController : NSCollectionViewItem
	{

		#region Constructors

		// Called when created from unmanaged code
		public RecentFileBrowserItemController (IntPtr handle) : base (handle)
		{

		}

		#endregion

		#region Designer generated code
		
		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}
}
