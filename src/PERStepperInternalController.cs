/*
 * Drives a text field and two arrow buttons as an integer stepper. Every change to the number goes
 * through Value, which clamps it to MinValue..MaxValue, renders it with FormatString and raises
 * ValueChanded. The arrow actions step by one and also raise Activated.
 */
using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("PERStepperInternalController")]
	public class PERStepperInternalController : NSViewController
	{

	    /// <summary>
	    /// The empty default handlers keep the lists non-null, which the arrow actions rely on when
	    /// they raise Activated without a check.
	    /// </summary>
	    public event EventHandler ValueChanded = (a, b) => { };
	    public event EventHandler Activated = (a, b) => { };

        int _value;

		#region Constructors

		// Called when created from unmanaged code
		public PERStepperInternalController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERStepperInternalController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public PERStepperInternalController () : base ("PERStepperInternal", NSBundle.MainBundle)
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

            textField.TextColor = NSColor.White;

            stepperArrowUp.Cell.Image = ImageResource.SharedInstance().STEPPER_ARROW_UP;
            stepperArrowDown.Cell.Image = ImageResource.SharedInstance().STEPPER_ARROW_DOWN;
            
            textField.Editable = false;

            // This must come before the Value assignment below, since the setter formats with it.
            FormatString = "{0}";

		    textField.EditingBegan += (sender, e) => {
		        textField.BackgroundColor = NSColor.Clear;
		    };

            // MinValue and MaxValue are still 0 here, so the stepper starts at 0 and raises
            // ValueChanded once.
            Value = 0;
		}

	    public string FormatString { get; set; }
	    public int Value {
	        get {
	            return _value;
	        }
	        set {
	            // MaxValue is checked before MinValue, so when the range is inverted MinValue
	            // wins: min 5, max 3 and value 4 give 3, then 5.
	            if (value > MaxValue) {
	                value = MaxValue;
	            }

	            if (value < MinValue) {
	                value = MinValue;
	            }
	            _value = value;
	            // With "{0}%" and value 7 the field shows "7%". Changing FormatString alone leaves
	            // the text unchanged until the next assignment.
	            textField.StringValue = string.Format(FormatString, value);
	            ValueChanded?.Invoke(this, EventArgs.Empty);
	        }
	    }

        public new PERStepperInternal View {
			get {
				return (PERStepperInternal) base.View;
			}
		}

	    public int MinValue { get; set; }
	    public int MaxValue { get; set; }

        #region Designer generated code

        [Outlet]
	    NSBox box { get; set; }

	    [Outlet]
		NSButton stepperArrowDown { get; set; }

		[Outlet]
		NSButton stepperArrowUp { get; set; }

		[Outlet]
		NSTextField textField { get; set; }

        [Action ("stepperArrowDownClicked:")]
		void stepperArrowDownClicked (NSObject sender)
		{
            // Steps only while the result stays in range, so Activated is raised only for a real
            // change, and after ValueChanded.
            if(Value - 1 >= MinValue)
            {
                Value--;
                Activated(this, EventArgs.Empty);
            }
        }
		
		[Action ("stepperArrowUpClicked:")]
		void stepperArrowUpClicked (NSObject sender)
		{
		    if (Value + 1 <= MaxValue) {
		        Value++;
                Activated(this, EventArgs.Empty);
            }
		}
		
		void ReleaseDesignerOutlets ()
		{
			if (box != null) {
				box.Dispose ();
				box = null;
			}
			if (textField != null) {
				textField.Dispose ();
				textField = null;
			}
			if (stepperArrowUp != null) {
				stepperArrowUp.Dispose ();
				stepperArrowUp = null;
			}
			if (stepperArrowDown != null) {
				stepperArrowDown.Dispose ();
				stepperArrowDown = null;
			}
		}

		#endregion
	}
}
