using System;
using System.Linq;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("ImageVisibilityPercentageWindowController")]
	public partial class ImageVisibilityPercentageWindowController : NSWindowController
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public ImageVisibilityPercentageWindowController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImageVisibilityPercentageWindowController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public ImageVisibilityPercentageWindowController () : base ("ImageVisibilityPercentageWindow")
		{
		}
		#endregion

		#region - Public methods
		/// <summary>
		/// No extra setup is done here; the window's own AwakeFromNib builds the preview.
		/// </summary>
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

		}

		#endregion
		
		// Shared port to window
		public new ImageVisibilityPercentageWindow Window {
			// Casts the base window to the concrete type so its outlets and methods can be reached
			// without casting at each call.
			get { return (ImageVisibilityPercentageWindow)base.Window; }
		}
	}
}
