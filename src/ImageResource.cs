/*
 * Supplies the app's icons, backgrounds and cursors through a lazily created shared instance whose
 * properties build a fresh NSImage or NSCursor from a file path on each read. Nothing is cached,
 * so callers that hold or compare images get a distinct instance per read. Most paths sit under
 * images/, while several, such as the pane backgrounds, the cursor images and
 * HOME_SCREEN_BACKGROUND, use bare file names. One property draws its image in code, sized from
 * the right panel width in PERConstants, and three properties return null.
 */
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	public class ImageResource
	{
		/// <summary>
		/// Holds the single instance handed out by SharedInstance; it stays null until the first
		/// call.
		/// </summary>
		private static ImageResource _sharedObj;


		/// <summary>
		/// Creates the instance on the first call and returns that same object on every later call.
		/// </summary>
		public static ImageResource SharedInstance()
		{
			if (_sharedObj == null)
			{
				_sharedObj = new ImageResource();
			}

			return _sharedObj;
		}



		/// <summary>
		/// Like the properties below, this getter builds a new NSImage from the path on each read,
		/// so repeated reads never share one object.
		/// </summary>
		public NSImage MENU
		{
			get
			{
				return new NSImage("images/menu.png");
			}
		}

		public NSImage HOME
		{
			get
			{
				return new NSImage("images/home.png");
			}
		}

		public NSImage OPEN_MENU_ICON
		{
			get
			{
				return new NSImage("images/open.png");
			}
		}

		public NSImage SAVE_MENU_ICON
		{
			get
			{
				return new NSImage("images/save.png");
			}
		}

		public NSImage SAVE_MENU_ICON_SELECTED
		{
			get
			{
				return new NSImage("images/save_selected.png");
			}
		}

		public NSImage EXIT_MENU_ICON
		{
			get
			{
				return new NSImage("images/power.png");
			}
		}

		public NSImage OPTIONS_MENU_ICON
		{
			get
			{
				return new NSImage("images/settings.png");
			}
		}

		public NSImage PRINT_MENU_ICON
		{
			get
			{
				return new NSImage("images/print.png");
			}
		}

		public NSImage SCROLLER_KNOB
		{
			get
			{
				return new NSImage("images/scroller_knob.png");
			}
		}

		public NSImage STEPPER_ARROW_UP
		{
			get
			{
				return new NSImage("images/stepper_arrow_up.png");
			}
		}

		public NSImage STEPPER_ARROW_DOWN
		{
			get
			{
				return new NSImage("images/stepper_arrow_down.png");
			}
		}

		public NSImage SHARE_MENU_ICON
		{
			get
			{
				return new NSImage("images/share.png");
			}
		}

		public NSImage UNDO_MENU_ICON
		{
			get
			{
				return new NSImage("images/undo.png");
			}
		}

		public NSImage UNDO_MENU_ICON_SELECTED
		{
			get
			{
				return new NSImage("images/undo_selected.png");
			}
		}

		public NSImage REDO_MENU_ICON
		{
			get
			{
				return new NSImage("images/redo.png");
			}
		}

		public NSImage REDO_MENU_ICON_SELECTED
		{
			get
			{
				return new NSImage("images/redo_selected.png");
			}
		}

		public NSImage ACTUAL_SIZE_ICON
		{
			get
			{
				return new NSImage("images/fit_to_actual_size.png");
			}
		}

		public NSImage FIT_SIZE_ICON
		{
			get
			{
				return new NSImage("images/fit_to_screen.png");
			}
		}

		public NSImage ZOOM_IN_ICON
		{
			get
			{
				return new NSImage("images/zoom_in.png");
			}
		}

		public NSImage ZOOM_OUT_ICON
		{
			get
			{
				return new NSImage("images/zoom_out.png");
			}
		}

		public NSImage HELP_ICON
		{
			get
			{
				return new NSImage("images/help.png");
			}
		}

		public NSImage HOMEPAGE
		{
			get
			{
				return new NSImage("images/home_page.png");
			}
		}

		public NSImage HOMEPAGE_SELECTED
		{
			get
			{
				return new NSImage("images/home_page_selected.png");
			}
		}

		public NSImage HOMEPAGE_WHITE
		{
			get
			{
				return new NSImage("images/home_page_white.png");
			}
		}

		public NSImage TECHNICAL_SUPPORT_WHITE
		{
			get
			{
				return new NSImage("images/tech_support_white.png");
			}
		}

		public NSImage TECHNICAL_SUPPORT_SELECTED
		{
			get
			{
				return new NSImage("images/tech_support_selected.png");
			}
		}

		public NSImage COMMUNITY_SUPPORT_WHITE
		{
			get
			{
				return new NSImage("images/comm_support_white.png");
			}
		}

		public NSImage COMMUNITY_SUPPORT_SELECTED
		{
			get
			{
				return new NSImage("images/comm_support_selected.png");
			}
		}

		/// <summary>
		/// Returns null, as do ACTIVATE_WHITE and ACTIVATE_SELECTED, so callers receive no image
		/// from these three.
		/// </summary>
		public NSImage CHECK_FOR_UPDATES
		{
			get
			{
				return null;
			}
		}

		public NSImage ACTIVATE_WHITE
		{
			get
			{
				return null;
			}
		}

		public NSImage ACTIVATE_SELECTED
		{
			get
			{
				return null;
			}
		}

		public NSImage ABOUT
		{
			get
			{
				return new NSImage("images/about.png");
			}
		}

		public NSImage ABOUT_SELECTED
		{
			get
			{
				return new NSImage("images/about_selected.png");
			}
		}

		public NSImage ABOUT_WHITE
		{
			get
			{
				return new NSImage("images/about_white.png");
			}
		}

		public NSImage HIDE_RIGHT_PANEL_ARROW
		{
			get
			{
				return new NSImage("images/hide_right_panel.png");
			}
		}

		public NSImage SHOW_RIGHT_PANEL_ARROW
		{
			get
			{
				return new NSImage("images/show_right_panel.png");
			}
		}

		public NSImage RIGHT_PANEL_SHOW
		{
			get
			{
				return new NSImage("images/right_panel_show.png");
			}
		}

		public NSImage RIGHT_PANEL_HIDE
		{
			get
			{
				return new NSImage("images/right_panel_hide.png");
			}
		}

		public NSImage BOTTOM_PANEL_SHOW
		{
			get
			{
				return new NSImage("images/bottom_panel_show.png");
			}
		}

		public NSImage BOTTOM_PANEL_HIDE
		{
			get
			{
				return new NSImage("images/bottom_panel_hide.png");
			}
		}

		/// <summary>
		/// From here on several paths are bare file names, without the images/ prefix used above.
		/// </summary>
		public NSImage CROP_BG
		{
			get
			{
				return new NSImage("pane_crop.png");
			}
		}

		public NSImage SELECT_ERASE_BG
		{
			get
			{
				return new NSImage("pane_select.png");
			}
		}

		public NSImage CUTTER_ICON
		{
			get
			{
				return new NSImage("cutter.png");
			}
		}

		public NSImage PAINT_PLUS_ICON
		{
			get
			{
				return new NSImage("paint_plus.png");
			}
		}

		public NSImage PAINT_MINUS_ICON
		{
			get
			{
				return new NSImage("paint_minus.png");
			}
		}

		public NSImage DISCLOSURE_OPEN
		{
			get
			{
				return new NSImage("disclosure_open.png");
			}
		}

		public NSImage DISCLOSURE_CLOSE
		{
			get
			{
				return new NSImage("disclosure_close.png");
			}
		}

		public NSImage CLONE_ICON
		{
			get
			{
				return new NSImage("images/clone.png");
			}
		}

		public NSImage CLONE_BG
		{
			get
			{
				return new NSImage("pane_clonestamp.png");
			}
		}

		public NSImage ZOOM_SELECT_ICON
		{
			get
			{
				return new NSImage("images/zoom_select.png");
			}
		}

		public NSImage HIDE_BOTTOM_PANEL
		{
			get
			{
				return new NSImage("images/hide_bottom_panel.png");
			}
		}

		public NSImage SHOW_BOTTOM_PANEL
		{
			get
			{
				return new NSImage("images/show_bottoM_panel.png");
			}
		}

		public NSImage LEFT_ARROW
		{
			get
			{
				return new NSImage("images/left_arrow.png");
			}
		}

		public NSImage RIGHT_ARROW
		{
			get
			{
				return new NSImage("images/right_arrow.png");
			}
		}

		public NSImage UP_ARROW
		{
			get
			{
				return new NSImage("images/up_arrow.png");
			}
		}

		/// <summary>
		/// Loads the same file as SPLASH_SCREEN_IMAGE; the two differ only in name.
		/// </summary>
		public NSImage ABOUT_PHOTO_ERASER
		{
			get
			{
				return new NSImage("images/splash.jpg");
			}
		}

		public NSImage SPLASH_SCREEN_IMAGE
		{
			get
			{
				return new NSImage("images/splash.jpg");
			}
		}

		public NSImage HOME_SCREEN_BACKGROUND
		{
			get
			{
				return new NSImage("home_screen_background.png");
			}
		}

		/// <summary>
		/// Draws a white horizontal rule in code instead of loading a file, so its width follows
		/// RIGHT_PANEL_WIDTH.
		/// </summary>
		public NSImage STRAIGHT_LINE_IMAGE
		{
			get
			{
				// The canvas is 20 narrower than the right panel and 20 tall; with a panel width
				// of 300 it is 280 by 20.
				var image = new NSImage(new CGSize(PERConstants.sharedObject().RIGHT_PANEL_WIDTH - 20, 20));

				// Drawing commands between LockFocus and UnlockFocus go into this image rather
				// than a window, so the two calls must stay paired around the path drawing.
				image.LockFocus();

				NSBezierPath path = new NSBezierPath();
				NSColor.White.SetStroke();
				NSColor.White.SetFill();
				path.LineWidth = 1;
				// The 1-point line runs at y = 10, the vertical middle of the 20-high canvas,
				// across its full width.
				path.MoveTo(new CGPoint(0, 10));
				path.LineTo(new CGPoint(PERConstants.sharedObject().RIGHT_PANEL_WIDTH - 20, 10));
				path.Stroke();
			
				image.UnlockFocus();

				return image;

			}
		}

		/// <summary>
		/// Each cursor property builds a new image and cursor on every read, with the hot spot at
		/// point (16, 16) of the image, the spot that tracks the pointer.
		/// </summary>
		public NSCursor CURSOR_RESIZE_HR
		{
			get
			{
				return new NSCursor(new NSImage("cursor_resize_hr.png"), new CGPoint(16, 16));
			}
		}

		public NSCursor CURSOR_RESIZE_VR
		{
			get
			{
				return new NSCursor(new NSImage("cursor_resize_vr.png"), new CGPoint(16, 16));
			}
		}

		public NSCursor CURSOR_RESIZE_DR
		{
			get
			{
				return new NSCursor(new NSImage("cursor_resize_dr.png"), new CGPoint(16, 16));
			}
		}

		public NSCursor CURSOR_RESIZE_DL
		{
			get
			{
				return new NSCursor(new NSImage("cursor_resize_dl.png"), new CGPoint(16, 16));
			}
		}

		public NSCursor CURSOR_ROTATE_DL
		{
			get
			{
				return new NSCursor(new NSImage("cursor_rotate_dl.png"), new CGPoint(16, 16));
			}
		}

		public NSCursor CURSOR_ROTATE_DL_INV
		{
			get
			{
				return new NSCursor(new NSImage("cursor_rotate_dl_inv.png"), new CGPoint(16, 16));
			}
		}

		public NSCursor CURSOR_ROTATE_DR
		{
			get
			{
				return new NSCursor(new NSImage("cursor_rotate_dr.png"), new CGPoint(16, 16));
			}
		}

		public NSCursor CURSOR_ROTATE_DR_INV
		{
			get
			{
				return new NSCursor(new NSImage("cursor_rotate_dr_inv.png"), new CGPoint(16, 16));
			}
		}

	}
}
