/*
 * Wraps a nib-loaded button as a selectable menu entry. Title and DefaultTextColor rebuild the
 * button's attributed title, IsSelected recolors that title and sets the cell state, and a click
 * selects the entry before raising Clicked. Every setter here writes through the button outlet, so
 * the view must be loaded from the nib before any of them is used.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("HomeMenuInternalButtonController")]
	public class HomeMenuInternalButtonController : NSViewController
	{
		/// <summary>
		/// When false, IsSelected ignores every assignment, and clicks only raise Clicked.
		/// </summary>
		public bool isSelectable = true;
		string _title;
		bool _isSelected;
		NSColor _secondaryLineColor;
		NSColor _primaryLineColor;
		NSColor _defaultTextColor;
		NSColor _alternativeTextColor;

		#region Constructors

		// Called when created from unmanaged code
		public HomeMenuInternalButtonController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public HomeMenuInternalButtonController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public HomeMenuInternalButtonController () : base ("HomeMenuInternalButton", NSBundle.MainBundle)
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
			// Hooked here because the button outlet is connected only once the nib has been
			// loaded.
			button.Activated += OnClick;
		}

		public new HomeMenuInternalButton View {
			get { return (HomeMenuInternalButton)base.View; }
		}

		public string Title {
			get { return _title; }
			set { 
				// Rebuilding the title with DefaultTextColor discards any selection coloring that
				// IsSelected applied, so assign IsSelected again after changing Title on a
				// selected entry.
				_title = value;
				UpdateDefaultTitle ();
				UpdateAlternativeTitle ();
			}	
		}

		public bool IsSelected {
			get { return _isSelected; }
			set { 
				
				if (!isSelectable)
					return;

				_isSelected = value;
				var constants = PERConstants.sharedObject ();
				// The title color then follows the cell state just set: On gives the pressed color
				// and Off gives white, applied to the current attributed title text.
				button.Cell.State = value ? NSCellStateValue.On : NSCellStateValue.Off;

				if (button.Cell.State == NSCellStateValue.On) {
					button.AttributedTitle = constants.colorButtonTitle (button.AttributedTitle, constants.helpButtonPressedColor);
				} else {
					button.AttributedTitle = constants.colorButtonTitle (button.AttributedTitle, NSColor.White);
				}
			}
		}

		public NSColor SecondaryLineColor {
			get { return _secondaryLineColor; }
			set { 
				_secondaryLineColor = value;
			}
		}

		public NSColor PrimaryLineColor {
			get { return _primaryLineColor; }
			set { 
				_primaryLineColor = value;
			}
		}

		public NSColor DefaultTextColor {
			get { return _defaultTextColor; }
			set { 
				_defaultTextColor = value;
				UpdateDefaultTitle ();
			}
		}

		public NSColor AlternativeTextColor {
			get { return _alternativeTextColor; }
			set { 
				_alternativeTextColor = value;
				UpdateAlternativeTitle ();
			}
		}

		public event EventHandler Clicked;

		void OnClick (object sender, EventArgs e)
		{
			// Selection is applied before Clicked fires, so handlers already see IsSelected as
			// true.
			if (isSelectable)
				IsSelected = true;

			if (Clicked != null) {
				Clicked (this, EventArgs.Empty);
			}
		}

		void UpdateDefaultTitle ()
		{
				// A null Title is drawn as empty text, in 25-point Helvetica Neue Light, left
				// aligned.
				button.AttributedTitle = PERConstants.sharedObject()
                        .getAttrStringButtonTitleWhite(
					Title ?? "", 25, DefaultTextColor, NSTextAlignment.Left, "Helvetica Neue Light");
		}

		void UpdateAlternativeTitle ()
		{
		}

		#region Designer generated code

		[Outlet]
		public NSButton button { get; set; }

		[Outlet]
		NSBox linePrimary { get; set; }

		[Outlet]
		NSBox lineSecondary { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (button != null) {
				button.Dispose ();
				button = null;
			}
			if (linePrimary != null) {
				linePrimary.Dispose ();
				linePrimary = null;
			}
			if (lineSecondary != null) {
				lineSecondary.Dispose ();
				lineSecondary = null;
			}
		}

		#endregion
	}
}
