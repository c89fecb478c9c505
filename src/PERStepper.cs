/*
 * Hosts the view of its own stepper controller, pinned to all four edges, and forwards
 * FormatString, Value, MinValue and MaxValue straight to that controller. The controller's
 * ValueChanded and Activated events are re-raised with this view as sender, so subscribers never
 * see the inner controller. The controller clamps Value only when it is assigned, so set MinValue
 * and MaxValue before Value.
 */
using Foundation;
using System;
using System.Linq;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register ("PERStepper")]
	public class PERStepper : NSView
	{
		#region Variables
		private PERStepperInternalController _internalStepperController;
		private PERStepperInternal _internalStepperView;
	    #endregion
		#region Constructors
		
		// Called when created from unmanaged code
		public PERStepper (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERStepper (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Called when created programmatically
		[Export ("initWithFrame:")]
		public PERStepper (CGRect frameRect) : base (frameRect)
		{
			Initialize ();
		}

	    public PERStepper()
	    {
	        Initialize();
	    }

        // Shared initialization code
		void Initialize ()
		{
			_internalStepperController = new PERStepperInternalController ();
			// Reading View loads the nib, whose AwakeFromNib sets the initial value 0. That first
			// ValueChanded fires before the forwarding handlers below are attached, so it is not
			// re-raised.
			_internalStepperView = _internalStepperController.View;
			
			AddSubview (_internalStepperView);
			
			// Needed so the four edge constraints, not an autoresizing mask, size the inner view.
			_internalStepperView.TranslatesAutoresizingMaskIntoConstraints = false;
			AddConstraints (new []{
				NSLayoutConstraint.Create (_internalStepperView, NSLayoutAttribute.Top , NSLayoutRelation.Equal, this, NSLayoutAttribute.Top , NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create (_internalStepperView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create (_internalStepperView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create (_internalStepperView, NSLayoutAttribute.Bottom  , NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom  , NSLayoutConstraint.DefaultMultiplier, 0),
			});

			_internalStepperController.ValueChanded += (object sender, EventArgs e) => {
			    ValueChanded?.Invoke(this, e);
			};
		    _internalStepperController.Activated += (object sender, EventArgs e) => {
		        this.Activated?.Invoke(this, e);
		    };
		}
        #endregion

	    public string FormatString {
	        get {
	            return _internalStepperController.FormatString;
	        }
	        set {
	            _internalStepperController.FormatString = value;
	        }
	    }

	    public int Value {
	        get {
	            return _internalStepperController.Value;
	        }
	        set {
	            // Clamped against the current range: while MaxValue is still 0, assigning 5 stores
	            // 0.
	            _internalStepperController.Value = value;
	        }
	    }

	    public int MinValue {
	        get {
	            return _internalStepperController.MinValue;
	        }
	        set {
	            // Changing a bound does not re-clamp or redisplay the value already stored.
	            _internalStepperController.MinValue = value;
	        }
	    }

	    public int MaxValue {
	        get {
	            return _internalStepperController.MaxValue;
	        }
	        set {
	            _internalStepperController.MaxValue = value;
	        }
	    }

	    public event EventHandler ValueChanded;
	    public event EventHandler Activated;
	}
}
