/*
 * Drives the select-and-erase side panel. It has three radio-style mode buttons (cutter, brush
 * add, brush remove), three mutually exclusive cutter shape switches, and a slider and stepper
 * kept in sync for a brush size of 1 to 250. User actions become SelectEraseToolChanged and
 * BrushSizeChanged events. sharedObject creates one panel lazily, routes those events to the
 * canvas's SelectAndEraseTool, and posts a relayout notification when the visible containers
 * change the panel height. Erase stays disabled until kButtonChangeStateNotification carries 1,
 * and clicking it posts kEraseNowNotification.
 */
using System;
using DisplayingImageLib;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac{

    [Register("PERSelectEraseSubpanelViewController")]
    public partial class PERSelectEraseSubpanelViewController : NSViewController
    {
        /// <summary>
        /// Posters pass an NSNumber as the notification object: 1 enables Erase and any other value
        /// disables it.
        /// </summary>
        public static string kButtonChangeStateNotification = "ButtonChangeStateNotification";

        /// <summary>
        /// The empty starting handlers let these events be raised without null checks.
        /// </summary>
        public event EventHandler DoneActivated = (s, e) => { };
        public event EventHandler ImageModified = (s,e)=>{ };
        public event EventHandler<SelectEraseInternalViewController.SelectEraseTool> SelectEraseToolChanged = (sender, e) => { };
        public event EventHandler<int> BrushSizeChanged = (sender, e) => { };

        /// <summary>
        /// Set by the handler that Initialize installs, so it follows every raised
        /// SelectEraseToolChanged.
        /// </summary>
        public SelectEraseInternalViewController.SelectEraseTool SelectedTool { get; private set; }

        #region ctor

        public PERSelectEraseSubpanelViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        [Export ("initWithCoder:")]
        public PERSelectEraseSubpanelViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        public PERSelectEraseSubpanelViewController () : base ("PERSelectEraseSubpanelView", NSBundle.MainBundle)
        {
            Initialize ();
        }

        void Initialize ()
        {
            // Plain assignment replaces the empty default handler. It has to run in the
            // constructor, before sharedObject adds its handlers with +=, otherwise those handlers
            // would be dropped.
            SelectEraseToolChanged = (s, e) => {
                SelectedTool = e;
            };
        }

        #endregion

        #region Shared panel

        /// <summary>
        /// How the select tool's mouse selects: BRUSH adds and FIX removes with the brush,
        /// LASSO_FREE traces a curve, LASSO a polygon and LASSO_FILL a rectangle; PICK and ERASE
        /// select nothing.
        /// </summary>
        public enum SELECTION_TYPE { BRUSH, FIX, PICK, ERASE, LASSO, LASSO_FREE, LASSO_FILL }

        public static string kEraseNowNotification = "EraseNowNotification";
        public static string kUpdateSelectEraseSubviewNotification = "UpdateSelectEraseSubviewNotification";

        static PERSelectEraseSubpanelViewController _sharedObject;
        /// <summary>
        /// The last height seen by the tool-change handler. A value of 0 means none has been
        /// recorded yet, so the first change only records a height.
        /// </summary>
        static nfloat _postedViewHeight;

        /// <summary>
        /// The panel of the canvas's select tool: its modes set the tool's selection style and brush
        /// size, and Erase posts kEraseNowNotification. The handlers are attached before the nib
        /// loads, so they also get the starting mode.
        /// </summary>
        public static PERSelectEraseSubpanelViewController sharedObject()
        {
            if (_sharedObject == null) {
                _sharedObject = new PERSelectEraseSubpanelViewController ();
                var tool = PERImageDrawingView.sharedObject ().SelectAndEraseTool;
                _sharedObject.SelectEraseToolChanged += (sender, e) => {
                    tool.SelectionStyle = SelectionStyleFor (e);
                    // The outline view reloads to give the panel its new height; the starting
                    // mode only sets the height.
                    var height = CurrentViewHeight;
                    if (_postedViewHeight != 0 && height != _postedViewHeight)
                        NSNotificationCenter.DefaultCenter.PostNotificationName (kUpdateSelectEraseSubviewNotification, null);
                    _postedViewHeight = height;
                };
                // The brush size goes straight to the tool; the cutter modes send 1.
                _sharedObject.BrushSizeChanged += (sender, size) => tool.BrushSize = size;
                _sharedObject.DoneActivated += (sender, e) => NSNotificationCenter.DefaultCenter.PostNotificationName (kEraseNowNotification, null);
            }
            return _sharedObject;
        }

        /// <summary>
        /// Maps the panel tool to the canvas selection style. None and any other value fall to
        /// PICK, which selects nothing.
        /// </summary>
        static SELECTION_TYPE SelectionStyleFor (SelectEraseInternalViewController.SelectEraseTool selectEraseTool)
        {
            switch (selectEraseTool) {
            case SelectEraseInternalViewController.SelectEraseTool.BrushSelect:
                return SELECTION_TYPE.BRUSH;
            case SelectEraseInternalViewController.SelectEraseTool.BrushErase:
                return SELECTION_TYPE.FIX;
            case SelectEraseInternalViewController.SelectEraseTool.CurveSelect:
                return SELECTION_TYPE.LASSO_FREE;
            case SelectEraseInternalViewController.SelectEraseTool.PolygonSelect:
                return SELECTION_TYPE.LASSO;
            case SelectEraseInternalViewController.SelectEraseTool.RectangleSelect:
                return SELECTION_TYPE.LASSO_FILL;
            default:
                return SELECTION_TYPE.PICK;
            }
        }

        /// <summary>
        /// The panel's height: the mode buttons and Erase, and the cutter switches or the brush
        /// settings that show for the chosen mode.
        /// </summary>
        public static nfloat CurrentViewHeight {
            get {
                // Measures the shared panel, and reading View loads the nib so the outlets below
                // are set. 85 is the fixed part; with the cutter container shown and its height
                // constraint at 60, the result is 145. In a brush mode, the brush container's
                // constant is added instead.
                var panel = sharedObject ();
                _ = panel.View;
                nfloat height = 85;
                if (!panel.paintCutterModeContainer.Hidden)
                    height += panel.paintCutterModeContainerHeightConstraint.Constant;
                if (!panel.paintBrushSettingsContainer.Hidden)
                    height += panel.paintBrushSettingsHeightConstraint.Constant;
                return height;
            }
        }

        public void SetFrame (CoreGraphics.CGRect frame)
        {
            View.Frame = frame;
        }

        #endregion

        public new PERSelectEraseSubpanelView View{
            get{
                return (PERSelectEraseSubpanelView)base.View;
            }
        }

        #region View

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            // InitUIBindings runs first so the handlers exist and the stepper already holds 30.
            // The cutter button is set On and its handler called directly, because
            // OnModeChoosingButtonClicked acts only for a sender that is On. The rectangle switch
            // is then turned on, and its handler picks RectangleSelect with brush size 1.
            InitUIBindings ();
            paintCutterModeBtn.State = NSCellStateValue.On;
            OnModeChoosingButtonClicked (paintCutterModeBtn, EventArgs.Empty);
            paintCutterModeRectangleSwitch.IsOn = true;
            OnPaintCutterModeSwitched (paintCutterModeRectangleSwitch, true);
        }

        void InitUIBindings ()
        {
            textFieldBrushSize.StringValue = "Brush Size".ForKey();
 
            buttonDone.WantsLayer = true;
            buttonDone.Title = "Erase".ForKey();
            buttonDone.Frame = PERConstants.sharedObject().centeredButtonFrame(buttonDone, 40);
            buttonDone.AttributedTitle = PERConstants.sharedObject().colorButtonTitle(buttonDone.AttributedTitle, NSColor.White);

            paintCutterModeBtn.Activated += OnModeChoosingButtonClicked;
            paintIncModeBtn.Activated += OnModeChoosingButtonClicked;
            paintDecModeBtn.Activated += OnModeChoosingButtonClicked;

            paintCuttterModePolygonSwitch.Switched += OnPaintCutterModeSwitched;
            paintCutterModeRectangleSwitch.Switched += OnPaintCutterModeSwitched;
            paintCutterModeCurveSwitch.Switched += OnPaintCutterModeSwitched;

            // The slider and the stepper share the 1 to 250 range, so either one can hold the
            // other's value.
            paintBrushSizeSlider.MinValue = 1;
            paintBrushSizeSlider.MaxValue = 250;
            paintBrushSizeSlider.Activated += (object sender, EventArgs e) => {
                // While the thumb is pressed or dragged, kImageShouldDrawnNotification carries 1,
                // and on mouse-up it carries 0. The stepper then takes the slider's integer value.
                NSEvent sliderEvent = NSApplication.SharedApplication.CurrentEvent;
                if (sliderEvent.Type == NSEventType.LeftMouseDown || sliderEvent.Type == NSEventType.LeftMouseDragged) {
                    NSNotificationCenter.DefaultCenter.PostNotificationName (PEREditorScreenController.kImageShouldDrawnNotification, new NSNumber (1));
                } else if (sliderEvent.Type == NSEventType.LeftMouseUp) {
                    NSNotificationCenter.DefaultCenter.PostNotificationName (PEREditorScreenController.kImageShouldDrawnNotification, new NSNumber (0));
                }
                paintBrushSizeStepper.Value = paintBrushSizeSlider.IntValue;
            };
            paintBrushSizeStepper.FormatString = "{0}px";
            paintBrushSizeStepper.MinValue = 1;
            paintBrushSizeStepper.MaxValue = 250;
            // Stepper changes are copied back to the slider and raised as BrushSizeChanged, so the
            // tool gets the new size.
            paintBrushSizeStepper.ValueChanded += (object sender, EventArgs e) => {
                paintBrushSizeSlider.IntValue = paintBrushSizeStepper.Value;
                BrushSizeChanged(this, paintBrushSizeStepper.Value);
            };
            // The starting size of 30 is set after the handler is attached.
            paintBrushSizeStepper.Value = 30;


            // Erase starts disabled; it is enabled only when this notification carries an NSNumber
            // equal to 1.
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString(kButtonChangeStateNotification),onButtonStateChange);
            buttonDone.Activated += OnDoneActivated;
            buttonDone.Enabled = false;
        }


        #endregion


        public CoreGraphics.CGRect RelativeBrushSliderMidPoint(NSView relativePositionView)
        {
            // Converts the midpoint view's frame from its superview's coordinates into the
            // coordinates of the given view.
            return brushSliderMidPointView.Superview.ConvertRectToView(brushSliderMidPointView.Frame, relativePositionView);
        }

        void onButtonStateChange(NSNotification notification)
        {
            // The cast throws InvalidCastException if the object is not an NSNumber, and a null
            // object fails at Equals; any number other than 1 disables the button.
            NSNumber state = (NSNumber)notification.Object;
            buttonDone.Enabled = state.Equals((NSNumber)1);
        }

        void OnDoneActivated(object sender, EventArgs e)
        {
            DoneActivated(this, EventArgs.Empty);
        }


        #region Selection mode operation

        /// <summary>
        /// Exported so that Key-Value Observing can read the mode; each of these values comes
        /// straight from a button state.
        /// </summary>
        [Export("paintCutterModeChoosed")]
        public bool PaintCutterModeChoosed{
            get{
                return paintCutterModeBtn.State == NSCellStateValue.On;
            }
        }

        [Export("paintIncModeChoosed")]
        public bool PaintIncModeChoosed{
            get{
                return paintIncModeBtn.State == NSCellStateValue.On;
            }
        }

        [Export("paintDecModeChoosed")]
        public bool PaintDecModeChoosed
        {
            get{
                return paintDecModeBtn.State == NSCellStateValue.On;
            }
        }

        void OnModeChoosingButtonClicked(object sender, EventArgs e)
        {
            var senderBtn = (NSButton)sender;


            // Only a click that leaves the sender On does anything. The three keys are wrapped in
            // WillChangeValue and DidChangeValue, so observers of the exported properties see one
            // change after all buttons are reset and the sender is turned back on.
            if (senderBtn.State == NSCellStateValue.On) // Disable the others
            {
                WillChangeValue("paintCutterModeChoosed");
                WillChangeValue("paintIncModeChoosed");
                WillChangeValue("paintDecModeChoosed");
                paintCutterModeBtn.State = NSCellStateValue.Off;
                paintIncModeBtn.State = NSCellStateValue.Off;
                paintDecModeBtn.State = NSCellStateValue.Off;

                senderBtn.State = NSCellStateValue.On;

                // Visibility is set before any event is raised, because the sharedObject handler
                // measures CurrentViewHeight from these Hidden flags.
                paintCutterModeContainer.Hidden = paintCutterModeBtn.State != NSCellStateValue.On;
                paintBrushSettingsContainer.WantsLayer = true;
                paintBrushSettingsContainer.Hidden = !(paintDecModeBtn.State == NSCellStateValue.On || paintIncModeBtn.State == NSCellStateValue.On);
                // The brush modes resend the stepper's current size, so the tool gets it back
                // after a cutter mode has set it to 1.
                if (senderBtn == paintIncModeBtn)
                {
					SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.BrushSelect);
					BrushSizeChanged (this, paintBrushSizeStepper.Value);
                }
                if (senderBtn == paintDecModeBtn)
                {
					SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.BrushErase);
					BrushSizeChanged (this, paintBrushSizeStepper.Value);
                }

                if (senderBtn == paintCutterModeBtn)
                {
                    // Cutter mode takes the first switch that is on, checked in the order
                    // rectangle, polygon, curve. With none on it sends None, which
                    // SelectionStyleFor maps to PICK, and in every case the brush size is 1.
                    if (paintCutterModeRectangleSwitch.IsOn)
						SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.RectangleSelect);
                    else if (paintCuttterModePolygonSwitch.IsOn)
						SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.PolygonSelect);
                    else if (paintCutterModeCurveSwitch.IsOn)
						SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.CurveSelect);
					else
						SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.None);
					BrushSizeChanged (this, 1);
                }

                DidChangeValue("paintCutterModeChoosed");
                DidChangeValue("paintIncModeChoosed");
                DidChangeValue("paintDecModeChoosed");
            }
        }

        void OnPaintCutterModeSwitched(object sender, bool e)
        {
            // Gives the shape switches radio behaviour: every switch other than the sender is
            // turned off, and the sender's own tool is raised with brush size 1.
            if (sender != paintCutterModeRectangleSwitch){
				paintCutterModeRectangleSwitch.IsOn = false;
			}else{
				SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.RectangleSelect);
				BrushSizeChanged (this, 1);
			}
            if (sender != paintCuttterModePolygonSwitch){
				paintCuttterModePolygonSwitch.IsOn = false;
			}else{
				SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.PolygonSelect);
				BrushSizeChanged (this, 1);
			}

            if (sender != paintCutterModeCurveSwitch){
				paintCutterModeCurveSwitch.IsOn = false;
			}else{
				SelectEraseToolChanged (this, SelectEraseInternalViewController.SelectEraseTool.CurveSelect);
				BrushSizeChanged (this, 1);
			}
        }
        #endregion

    }
}
