using Foundation;
using System;
using System.Linq;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Root view of the PERStepperInternal nib; the controller casts its View to this type.
	/// </summary>
	[Register ("PERStepperInternal")]
	public class PERStepperInternal : NSView
	{
		#region Constructors
		
		// Called when created from unmanaged code
		public PERStepperInternal (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERStepperInternal (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
		}
		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		#region Designer generated code
		
		void ReleaseDesignerOutlets ()
		{
		}

		#endregion
	}
}
