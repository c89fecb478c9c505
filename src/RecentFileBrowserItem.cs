/*
 * A nib-registered view with only the unmanaged-handle constructor and an empty outlet release, so
 * it adds no behavior of its own.
 */
using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	[Register ("RecentFileBrowserItem")]
	public class RecentFileBrowserItem : NSView
	{
		#region Designer generated code
		
		void ReleaseDesignerOutlets ()
		{
		}

		#endregion

		#region Constructors
		// Called when created from unmanaged code
		public RecentFileBrowserItem (IntPtr handle) : base (handle)
		{
			
		}
		#endregion
	}
}
