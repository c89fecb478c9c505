/*
 * Drives the crop tool's side panel. A format pop-up and two mutually exclusive Portrait/Landscape
 * switches become CropFormat and CropOrientation values, which are raised as events and pushed to
 * the shared DisplayingImageModel. Changing orientation rebuilds the pop-up with that
 * orientation's ratio list, keeps the same index and re-reads it, so a ratio turns into its
 * transposed counterpart. The model's CropFormatChanged and AngleChanged flow back into the pop-up
 * and the angle stepper. sharedObject creates one controller lazily and connects its events to the
 * canvas crop tool.
 */
using System;
using System.Linq;

using Foundation;
using DisplayingImageLib;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("PERCropSubpanelViewController")]
    public partial class PERCropSubpanelViewController : NSViewController
	{
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EventHandler DoneActivated = (s, e) => { };
        public event EventHandler ImageModified = (s, e) => { };
        public event EventHandler<CropFormat> FormatChanged = (sender, e) => { };
        public event EventHandler<CropOrientation> OrientationChanged = (sender, e) => { };
		public event EventHandler<int> RotationAngleChanged = (sender,e)=>{ };


        private CropOrientation _cropOrientation;
        private CropFormat _cropFormat;
		private int _rotationAngle;

        /// <summary>
        /// Index of the last pop-up choice. It starts at 1, the Original entry in both format
        /// lists, and the CropOrientation setter reselects this index after rebuilding the menu.
        /// </summary>
        public nint formatSelectedIndex = 1;

		#region ctor

		public PERCropSubpanelViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public PERCropSubpanelViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public PERCropSubpanelViewController () : base ("PERCropSubpanelView", NSBundle.MainBundle)
		{
			Initialize ();
		}
        
		void Initialize ()
		{
			// Keeps RotationAngle in step with the model's angle, and the inequality check skips
			// the write when the value already matches.
			DisplayingImageModel.Instance.AngleChanged += (_, angle) =>
			{
				if (angle != RotationAngle)
				{
					this.RotationAngle = angle;
				}
			};
		}

		#endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            View.WantsLayer = true;
            labelOrientation.StringValue = "Orientation".ForKey();
            labelFormatMenu.StringValue = "Format".ForKey();
            	// When the localized CROP_BUTTON text equals "Recadrer", that literal becomes the
            	// title; any other localization uses the CROP key instead.
            	if(("CROP_BUTTON".ForKey()).Equals("Recadrer"))
				{
					buttonDone.Title = "Recadrer";
				}
				else
				{
					buttonDone.Title = "CROP".ForKey();	
				}

            buttonDone.Frame = PERConstants.sharedObject().centeredButtonFrame(buttonDone, 40);
            buttonDone.AttributedTitle = PERConstants.sharedObject().colorButtonTitle(buttonDone.AttributedTitle, NSColor.White);

            // Activated fires on user choices. The programmatic SelectItem calls below only move
            // the selection and do not run OnFormatSelected.
            FormatMenu.Activated += OnFormatSelected;
            FormatMenu.RemoveAllItems();
            FormatMenu.AddItems(FormatItemsForOrientation(CropOrientation));

            // Each switch turns the other off and assigns CropOrientation, whose setter rebuilds
            // the menu and re-derives CropFormat. After either one toggles, the two switches show
            // opposite states.
            switchPortraitOrientation.IsOn = true;
            switchPortraitOrientation.Switched += (object sender, bool e) => {
                switchLandscapeOrientation.IsOn = !e;
				CropOrientation = e ? CropOrientation.Portrait : CropOrientation.Landscape;
            };
            switchLandscapeOrientation.Switched += (object sender, bool e) => {
                switchPortraitOrientation.IsOn = !e;
				CropOrientation = e ? CropOrientation.Landscape : CropOrientation.Portrait;
            };


            buttonDone.Activated += OnDone;
            // When the model reports a new format, the menu is rebuilt and the matching title
            // selected. First throws InvalidOperationException if that title is missing from the
            // current orientation's list, e.g. Format2_3 while landscape.
            DisplayingImageModel.Instance.CropFormatChanged += (s, e) => {
            
                FormatMenu.RemoveAllItems();
                FormatMenu.AddItems(FormatItemsForOrientation(CropOrientation));
                FormatMenu.SelectItem(FormatItemsForOrientation(CropOrientation).First(m => m ==  GetFormatString(e)));
            
            
            };
            // Starts on the Original title; this only moves the selection and does not assign
            // CropFormat.
            FormatMenu.SelectItem(FormatItemsForOrientation(CropOrientation).First(m => m == GetFormatString(CropFormat.Original)));

        }

		public CropOrientation CropOrientation{
			get{
				return _cropOrientation;
			}
			// The order matters here. The menu is refilled before OrientationChanged is raised and
			// before formatSelectedIndex is reselected, so OnFormatSelected reads the new list.
			// Example: "2:3" at index 3 in portrait becomes "3:2" at index 3 in landscape, which
			// gives Format3_2.
			set{
				_cropOrientation = value;
                FormatMenu.RemoveAllItems();
                FormatMenu.AddItems(FormatItemsForOrientation(CropOrientation));
				OrientationChanged(this,value);
                FormatMenu.SelectItem(formatSelectedIndex);
                OnFormatSelected(FormatMenu,null);
			}
		}

		public CropFormat CropFormat{
			get{
				return _cropFormat;
			}
			// Raises FormatChanged first, which sharedObject routes to the canvas crop tool, and
			// then writes the value to the shared model.
			set{
				_cropFormat = value;
				FormatChanged(this,value);
				DisplayingImageModel.Instance.CropFormat = value;
			}
		}

		public int RotationAngle{
			get{
				return _rotationAngle;
			}
			// Writes straight to angleStepper and does not raise RotationAngleChanged.
			set{
				_rotationAngle = value;
				angleStepper.Value = value;
			}
		}

        /// <summary>
        /// Both lists share one layout: index 0 is Custom, index 1 is Original, then six ratios,
        /// where each landscape entry is the transpose of the portrait entry at the same index. The
        /// index-preserving orientation switch relies on this layout. Any orientation other than
        /// Portrait gets the landscape list, and new arrays are built on each call.
        /// </summary>
        private string[] FormatItemsForOrientation(CropOrientation orientation)
        {
            string[] customPortraitItems = new string[]
            {
				"Custom".ForKey(),
				"Original".ForKey(),
                "1:1",
                "2:3",
                "3:4",
                "4:5",
                "5:7",
                "9:16"
            };
            string[] customLandscapeItems = new string[]
            {
				"Custom".ForKey(),
				"Original".ForKey(),
                "1:1",
                "3:2",
                "4:3",
                "5:4",
                "7:5",
                "16:9"
            };
            switch (orientation)
            {
                case CropOrientation.Portrait:
                    return customPortraitItems;
                case CropOrientation.Landscape:
                    return customLandscapeItems;
                default:
                    return customLandscapeItems;
            }
        }

        /// <summary>
        /// Indexes 0 and 1 are decided by position because their titles are localized; the rest are
        /// decided by their literal ratio title. A title with no matching case leaves CropFormat
        /// unchanged. The method reads FormatMenu directly, which is why the CropOrientation setter
        /// can call it with null args.
        /// </summary>
        void OnFormatSelected(object sender, EventArgs args)
        {
            formatSelectedIndex = FormatMenu.IndexOfSelectedItem;

            if (formatSelectedIndex == 0)
            {
                CropFormat = CropFormat.Custom;

                return;
            }

            if (formatSelectedIndex == 1)
            {
                CropFormat = CropFormat.Original;
                return;
            }

            var title = FormatMenu.SelectedItem.Title;
            switch (title)
            {
                case "1:1":
                    CropFormat = CropFormat.Format1_1;
                    break;

                case "3:2":
                    CropFormat = CropFormat.Format3_2;
                    break;

                case "4:3":
                    CropFormat = CropFormat.Format4_3;
                    break;

                case "5:4":
                    CropFormat = CropFormat.Format5_4;
                    break;

                case "7:5":
                    CropFormat = CropFormat.Format7_5;
                    break;

                case "16:9":
                    CropFormat = CropFormat.Format16_9;
                    break;

                case "2:3":
                    CropFormat = CropFormat.Format2_3;
                    break;

                case "3:4":
                    CropFormat = CropFormat.Format3_4;
                    break;

                case "4:5":
                    CropFormat = CropFormat.Format4_5;
                    break;

                case "5:7":
                    CropFormat = CropFormat.Format5_7;
                    break;

                case "9:16":
                    CropFormat = CropFormat.Format9_16;
                    break;
            }
        }

        /// <summary>
        /// The inverse of OnFormatSelected's mapping: it gives the menu title for a format, and
        /// unknown values fall back to the Custom label.
        /// </summary>
        private string GetFormatString(CropFormat format)
        {
            switch (format)
            {
                case CropFormat.Custom:
                    return "Custom".ForKey();
                
                case CropFormat.Original:
                    return "Original".ForKey();
                
                case CropFormat.Format1_1:
                    return "1:1";

                case CropFormat.Format3_2:
                    return "3:2";

                case CropFormat.Format4_3:
                    return "4:3";

                case CropFormat.Format5_4:
                    return "5:4";

                case CropFormat.Format7_5:
                    return "7:5";

                case CropFormat.Format16_9:
                    return "16:9";

                case CropFormat.Format2_3:
                    return "2:3";

                case CropFormat.Format3_4:
                    return "3:4";

                case CropFormat.Format4_5:
                    return "4:5";

                case CropFormat.Format5_7:
                    return "5:7";

                case CropFormat.Format9_16:
                    return "9:16";

                default:
                    return "Custom".ForKey();
            }
        }

        void OnDone(object sender, EventArgs e)
        {
            DoneActivated(this, EventArgs.Empty);
        }

		static PERCropSubpanelViewController _sharedObject;

		/// <summary>
		/// The panel of the canvas's crop tool: the format and orientation go to the tool and the
		/// crop button crops.
		/// </summary>
		public static PERCropSubpanelViewController sharedObject ()
		{
			// Created on the first call. Its handlers route the format and orientation to the
			// canvas's CropTool, and the crop button to the canvas's Crop.
			if (_sharedObject == null) {
				_sharedObject = new PERCropSubpanelViewController ();
				var canvas = PERImageDrawingView.sharedObject ();
				_sharedObject.FormatChanged += (sender, format) => canvas.CropTool.Format = format;
				_sharedObject.OrientationChanged += (sender, orientation) => canvas.CropTool.Orientation = orientation;
				_sharedObject.DoneActivated += (sender, e) => canvas.Crop ();
			}
			return _sharedObject;
		}

		public void SetFrame (CoreGraphics.CGRect frame)
		{
			View.Frame = frame;
		}

		/// <summary>
		/// Takes away the crop rectangle.
		/// </summary>
		public void Reset ()
		{
			PERImageDrawingView.sharedObject ().CropTool.Reset ();
		}

		/// <summary>
		/// Hides the base View behind the nib's concrete type; the cast throws InvalidCastException
		/// if the nib's root view is of another class.
		/// </summary>
		public new PERCropSubpanelView View{
			get{
				return (PERCropSubpanelView)base.View;
			}
		}

        /// <summary>
        /// Selects by title only, without assigning CropFormat. As in the model handler, First
        /// throws when the format is not in the current orientation's list.
        /// </summary>
        public void setFormatOption(CropFormat format)
        {
            FormatMenu.SelectItem(FormatItemsForOrientation(CropOrientation).First(m => m == GetFormatString(format)));
        }
        /// <summary>
        /// Sets both switch states directly. CropOrientation is assigned only in the switches'
        /// Switched handlers, not here.
        /// </summary>
        public void setPortraitOption(bool isOn)
        {
            switchPortraitOrientation.IsOn = isOn;
            switchLandscapeOrientation.IsOn = !isOn;
        }
	}
}
