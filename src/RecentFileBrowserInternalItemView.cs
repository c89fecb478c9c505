using Foundation;
using System;
using System.Linq;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    /// <summary>
    /// Root view of the RecentFileBrowserInternalItemView nib; the controller below casts its View
    /// to this type.
    /// </summary>
    [Register ("RecentFileBrowserInternalItemView")]
	public class RecentFileBrowserInternalItemView : NSView
    {
        #region Constructors

		// Called when created from unmanaged code
		public RecentFileBrowserInternalItemView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RecentFileBrowserInternalItemView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion
    }
}
