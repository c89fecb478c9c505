using Foundation;
using System;
using System.Linq;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// View with no behaviour of its own, only the unmanaged-handle and nib constructors.
	/// </summary>
	[Register ("PEREditorScreen")]
	public class PEREditorScreen : NSView
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public PEREditorScreen (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PEREditorScreen (NSCoder coder) : base (coder)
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
