/*
 * Builds the right panel as a three-section accordion in an NSOutlineView. The data source
 * supplies the SELECT & ERASE, CROP and CLONING TOOL headers in that order, each with one child
 * row holding its localized title, and the delegate turns headers into header cells and child rows
 * into the shared subpanel controllers' views. Producing a child view also sets
 * PERImageDrawingView's selected tool, so opening a section activates its tool. Clicks go through
 * SelectionShouldChange, which collapses the other sections, toggles the clicked one and refuses
 * the selection; each header's isOpen flag mirrors its expansion for drawing.
 */
using System;
using AppKit;
using CoreGraphics;
using CoreAnimation;
using Foundation;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	public class PEROutlineViewController : NSViewController
	{

		/// <summary>
		/// Created by configureOutlineView; every method below reads it, so it must be configured
		/// before any of them runs.
		/// </summary>
		customOutlineView PERRightPanelOutlineView;
		/// <summary>
		/// Row heights in points: headers use headerHeight and child rows use their section's
		/// height, except select and erase, whose height comes from its controller.
		/// </summary>
		const float headerHeight = 75;
		const float cropSubviewHeight = 135;
		const float selectErraseSubviewHeight = 160;
		const float clonningSubviewHeight = 260;
		#region Constructors

		// Called when created from unmanaged code
		public PEROutlineViewController(IntPtr handle) : base(handle)
		{
		}



		// Initialize with frame
		public PEROutlineViewController(CGRect frame)
		{
			// Builds the outline view at once, using the given frame as the outline view's own
			// frame.
			configureOutlineView(frame);
		}

		#endregion

		/// <summary>
		/// Subscribes to the select-and-erase subpanel's update notification on the default center
		/// so the outline view reloads when that subpanel changes.
		/// </summary>
		void registerObserver()
		{
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERSelectEraseSubpanelViewController.kUpdateSelectEraseSubviewNotification), UpdateOutlineView);
		}


		/// <summary>
		/// Reloading makes GetRowHeight run again, which picks up the select-and-erase controller's
		/// current height.
		/// </summary>
		void UpdateOutlineView(NSNotification notification )
		{
			PERRightPanelOutlineView.ReloadData();
		}

		/// <summary>
		/// Sets up the view, then attaches the delegate and data source before ResetSelection,
		/// since ResetSelection walks the rows the data source provides and would find none without
		/// it.
		/// </summary>
		public void configureOutlineView(CGRect frame)
		{
			PERRightPanelOutlineView = new customOutlineView();
			PERRightPanelOutlineView.Frame = frame;
			PERRightPanelOutlineView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			PERRightPanelOutlineView.BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR);
			PERRightPanelOutlineView.FocusRingType = NSFocusRingType.None;

			registerObserver();

			// Add a single column (represents each data group)
			NSTableColumn PERRightPanelmainHeaderColumn = new NSTableColumn("Values");
			// One column serves both header and child rows; the delegate returns the view for
			// each.
			PERRightPanelOutlineView.AddColumn(PERRightPanelmainHeaderColumn);

			// Provide a delegate to display each item on the outline view
			PERRightPanelOutlineView.Delegate = new OutlineViewDelegate();

			// Set the datasource to the logic for engaging the outline view
			PERRightPanelOutlineView.DataSource = new OutlineViewDataSource();

			ResetSelection();
		}

		/// <summary>
		/// Collapses every section and opens only SELECT &amp; ERASE, matched by its localized
		/// title, then reloads and resets the crop subpanel.
		/// </summary>
		public void ResetSelection()
		{
			HeaderDataSourceTemplate selectEraseHeader = null;

			// RowCount is read on each pass; each header is collapsed before moving on, so its
			// child row disappears and row i + 1 is always the next header, which keeps the cast
			// valid.
			for (nint i = 0; i < PERRightPanelOutlineView.RowCount; i++)
			{
				var header = (HeaderDataSourceTemplate)PERRightPanelOutlineView.ItemAtRow(i);

				if (header.headerTitle.Equals(LocalizationExtensions.ForKey("SELECT & ERASE")))
				{
					selectEraseHeader = header;
				}

				header.isOpen = false;
				PERRightPanelOutlineView.CollapseItem(header);
			}

			// If no header matched the localized title, every section stays closed.
			if (selectEraseHeader != null)
			{
				selectEraseHeader.isOpen = true;
				PERRightPanelOutlineView.ExpandItem(selectEraseHeader);
			}

			PERRightPanelOutlineView.ReloadData();

			PERCropSubpanelViewController.sharedObject().Reset();
		}

		/// <summary>
		/// Closes only CLONING TOOL and clears the selected tool, since GetView set the clone tool
		/// when the cloning view was shown; the other sections keep their state.
		/// </summary>
		public void CollapseCloningTool()
		{
			HeaderDataSourceTemplate cloningHeader = null;

			for (nint i = 0; i < PERRightPanelOutlineView.RowCount; i++)
			{
				// An open section's child row stands among the headers here, as nothing is
				// collapsed before the cloning header is found.
				var header = PERRightPanelOutlineView.ItemAtRow(i) as HeaderDataSourceTemplate;

				// The null check skips child rows, whose items are NSString.
				if (header != null && header.headerTitle.Equals(LocalizationExtensions.ForKey("CLONING TOOL")))
				{
					cloningHeader = header;
					break;
				}
			}

			if (cloningHeader != null)
			{
				cloningHeader.isOpen = false;
				PERRightPanelOutlineView.CollapseItem(cloningHeader);

				PERImageDrawingView.sharedObject().SelectedTool = null;
			}

			PERRightPanelOutlineView.ReloadData();

			PERCropSubpanelViewController.sharedObject().Reset();
		}

		/// <summary>
		/// Each call wraps the same outline view in a new clip view that resizes with its
		/// superview.
		/// </summary>
		public NSView getOutlineView()
		{
            var clipView = new NSClipView(PERRightPanelOutlineView.Frame)
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				DocumentView = PERRightPanelOutlineView
			};

			return clipView;
		}

		/// <summary>
		/// Outline view without disclosure triangles or indentation: the outline cell frame is
		/// empty, so children sit flush under their headers.
		/// </summary>
		class customOutlineView : NSOutlineView
		{
			public customOutlineView()
			{
				AllowsMultipleSelection = false;
			}

			public override CGRect FrameOfOutlineCellAtRow(nint row)
			{
				IndentationPerLevel = 0;
				return new CGRect(0,0,0,0);
			}
		}

		class OutlineViewDelegate : NSOutlineViewDelegate
		{
			/// <summary>
			/// Header items get a new header cell sized to the panel width; child items, which hold
			/// a localized title, get the matching shared subpanel view. The type tests are exact,
			/// so subclasses of either type fall through and yield null.
			/// </summary>
			public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
			{
				NSView viewForHeader = null;

				if (item.GetType() == typeof(HeaderDataSourceTemplate))
				{
					HeaderDataSourceTemplate header = (HeaderDataSourceTemplate)item;
					var rightPanelHeader = new PERRightPanelheaderCell();
					rightPanelHeader.Frame = new CGRect(0, 0, PERConstants.sharedObject().RIGHT_PANEL_WIDTH, headerHeight);
					rightPanelHeader.configureHeaderView(header.headerTitle, header.headerBackgroundImage,header.isOpen);
                    viewForHeader = rightPanelHeader;
				}
				else if (item.GetType() == typeof(NSString))
				{
					// Child items carry the localized header title, so the cases compare against
					// the keys' translations.
					string subview = (NSString)item;

					// Returning a subpanel view also selects that section's tool; for example,
					// expanding CROP shows its child row, this case returns the crop view and the
					// drawing view switches to its CropTool.
					switch (subview)
					{
						case var crop when crop == LocalizationExtensions.ForKey("CROP"):
							var cropview = PERCropSubpanelViewController.sharedObject();
							cropview.SetFrame(new CGRect(0, 0, PERConstants.sharedObject().RIGHT_PANEL_WIDTH, cropSubviewHeight));
							viewForHeader = cropview.View;
							PERImageDrawingView.sharedObject().SelectedTool = PERImageDrawingView.sharedObject().CropTool;
							break;
						case var select when select == LocalizationExtensions.ForKey("SELECT & ERASE"):
							var selectview = PERSelectEraseSubpanelViewController.sharedObject();
							selectview.SetFrame(new CGRect(0, 0, PERConstants.sharedObject().RIGHT_PANEL_WIDTH, selectErraseSubviewHeight));
							viewForHeader = selectview.View;
							PERImageDrawingView.sharedObject().SelectedTool = PERImageDrawingView.sharedObject().SelectAndEraseTool;
							break;
						case var cloning when cloning == LocalizationExtensions.ForKey("CLONING TOOL"):
							var cloningview = PERCloneSubViewController.sharedObject();
							cloningview.SetFrame(new CGRect(0, 0, PERConstants.sharedObject().RIGHT_PANEL_WIDTH, clonningSubviewHeight));
							viewForHeader = cloningview.View;
							PERImageDrawingView.sharedObject().SelectedTool = PERImageDrawingView.sharedObject().CloneTool;
							break;
						default:
							break;
					}
				}

				return viewForHeader;

			}

			/// <summary>
			/// Treats a header click as an accordion toggle and returns false, so the outline view
			/// never keeps a selection. Row numbers shift with expansion, since an open section
			/// puts its child row right after its header: with SELECT &amp; ERASE open, the rows
			/// are its header, its child, CROP and CLONING TOOL.
			/// </summary>
			public override bool SelectionShouldChange(NSOutlineView outlineView)
			{
				bool wasOpen = false;
				switch ((int)outlineView.ClickedRow)
				{
					case 0:
						// wasOpen records whether the section was open, so a second click closes it
						// instead of reopening it.
						wasOpen = outlineView.IsItemExpanded(outlineView.ItemAtRow(0));


						// Row 0 is collapsed first, so rows 1 and 2 are the other two headers by
						// the time they are collapsed and cast.
						outlineView.CollapseItem(outlineView.ItemAtRow(0));
						outlineView.CollapseItem(outlineView.ItemAtRow(1));
						outlineView.CollapseItem(outlineView.ItemAtRow(2));
						((HeaderDataSourceTemplate)outlineView.ItemAtRow(0)).isOpen = !wasOpen;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow(1)).isOpen = false;
						((HeaderDataSourceTemplate)outlineView.ItemAtRow(2)).isOpen = false;
						if (!wasOpen)
						{
							outlineView.ExpandItem(outlineView.ItemAtRow(0));
						}

						break;
					// Row 1 is the CROP header only while SELECT & ERASE is closed; otherwise it
					// is that section's child and the click does nothing.
					case 1:

						if (!outlineView.IsItemExpanded(outlineView.ItemAtRow(0)))
						{
							outlineView.CollapseItem(outlineView.ItemAtRow(0));
							wasOpen = outlineView.IsItemExpanded(outlineView.ItemAtRow(1));


							outlineView.CollapseItem(outlineView.ItemAtRow(1));
							outlineView.CollapseItem(outlineView.ItemAtRow(2));
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(1)).isOpen = !wasOpen;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(0)).isOpen = false;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(2)).isOpen = false;
							if (!wasOpen)
							{
								outlineView.ExpandItem(outlineView.ItemAtRow(1));
							}
						}

						break;
					// If SELECT & ERASE is open, row 2 is CROP and moves to row 1 once row 0
					// collapses, so CROP is toggled at row 1.
					case 2:

						if (outlineView.IsItemExpanded(outlineView.ItemAtRow(0)))
						{
							outlineView.CollapseItem(outlineView.ItemAtRow(0));
							wasOpen = outlineView.IsItemExpanded(outlineView.ItemAtRow(1));


							outlineView.CollapseItem(outlineView.ItemAtRow(1));
							outlineView.CollapseItem(outlineView.ItemAtRow(2));
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(1)).isOpen = !wasOpen;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(0)).isOpen = false;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(2)).isOpen = false;
							if (!wasOpen)
							{
								outlineView.ExpandItem(outlineView.ItemAtRow(1));
							}
						}
						else if (!outlineView.IsItemExpanded(outlineView.ItemAtRow(1)))
						{
							// Reached when the first two sections are closed, so row 2 is CLONING
							// TOOL; when CROP is open, row 2 is its child, neither branch runs and
							// nothing changes.
							outlineView.CollapseItem(outlineView.ItemAtRow(0));
							outlineView.CollapseItem(outlineView.ItemAtRow(1));
							wasOpen = outlineView.IsItemExpanded(outlineView.ItemAtRow(2)); 

							
							outlineView.CollapseItem(outlineView.ItemAtRow(2));
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(2)).isOpen = !wasOpen;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(0)).isOpen = false;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(1)).isOpen = false;
							if (!wasOpen)
							{
								outlineView.ExpandItem(outlineView.ItemAtRow(2));
							}
						}
						break;
					// Row 3 is CLONING TOOL only when a section above is open, and collapsing that
					// section moves it to row 2; with nothing above open, row 3 is the cloning
					// child and is ignored.
					case 3:
						bool sectionAboveWasOpen = false;
						if (outlineView.IsItemExpanded(outlineView.ItemAtRow(0)))
						{
							outlineView.CollapseItem(outlineView.ItemAtRow(0));
							sectionAboveWasOpen = true;
						}
						if (outlineView.IsItemExpanded(outlineView.ItemAtRow(1)))
						{
							outlineView.CollapseItem(outlineView.ItemAtRow(1));
							sectionAboveWasOpen = true;
						}
						if (sectionAboveWasOpen == true)
						{
							wasOpen = outlineView.IsItemExpanded(outlineView.ItemAtRow(2)); 
							
							outlineView.CollapseItem(outlineView.ItemAtRow(2));
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(2)).isOpen = !wasOpen;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(0)).isOpen = false;
							((HeaderDataSourceTemplate)outlineView.ItemAtRow(1)).isOpen = false;
							if (!wasOpen)
							{
								outlineView.ExpandItem(outlineView.ItemAtRow(2));
							}
						}
						break;
					default:
						break;
				}
				// Reloading redraws the header cells from the isOpen flags just set.
				outlineView.ReloadData();
				return false;
			}


			/// <summary>
			/// Child rows take their section's height, with select and erase read live from its
			/// controller; header rows and unmatched child text get headerHeight.
			/// </summary>
			public override nfloat GetRowHeight(NSOutlineView outlineView, NSObject item)
			{
				nfloat height = headerHeight;
				if (item.GetType() == typeof(NSString))
				{
					string subview = (NSString)item;
					switch (subview)
					{
						case var crop when crop == LocalizationExtensions.ForKey("CROP"):
							height = cropSubviewHeight;
							break;
						case var select when select == LocalizationExtensions.ForKey("SELECT & ERASE"):
							height = PERSelectEraseSubpanelViewController.CurrentViewHeight;
							break;
						case var cloning when cloning == LocalizationExtensions.ForKey("CLONING TOOL"):
							height = clonningSubviewHeight;
							break;
						default:
							break;
					}
				}
				else
				{
					height = headerHeight;
				}

				return height;
			}

			/// <summary>
			/// The outline cell is still reported, but customOutlineView gives it an empty frame.
			/// </summary>
			public override bool ShouldShowOutlineCell(NSOutlineView outlineView, NSObject item)
			{
				return true;
			}
		}

		class OutlineViewDataSource : NSOutlineViewDataSource
		{
			NSMutableArray headerDataSourceArray;
			public OutlineViewDataSource()
			{
				FillHeaderDataSourceArray();
			}

			/// <summary>
			/// The root count of 3 matches the three headers added in FillHeaderDataSourceArray;
			/// each header has exactly one child, and child rows have none.
			/// </summary>
			public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
			{
				if (item == null)
				{
					return 3;
				}
				else if (item.GetType() == typeof(HeaderDataSourceTemplate))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}

			/// <summary>
			/// A header's single child is a new NSString of its title, which is why the delegate
			/// matches child rows against localized titles.
			/// </summary>
			public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
			{
				if (item == null)
				{
					return headerDataSourceArray.GetItem<NSObject>((nuint)childIndex);
				}
				else
				{
					var parentHeader = (HeaderDataSourceTemplate)item;
					return NSObject.FromObject(parentHeader.headerTitle);
				}

			}

			public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
			{
				if (item.GetType() == typeof(HeaderDataSourceTemplate))
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// Insertion order fixes the root row order that SelectionShouldChange depends on:
			/// SELECT &amp; ERASE at 0, CROP at 1, CLONING TOOL at 2. All three start closed.
			/// </summary>
			void FillHeaderDataSourceArray()
			{
				var sharedImage = ImageResource.SharedInstance();
				bool isOpen = false;

				if (headerDataSourceArray == null)
				{
					headerDataSourceArray = new NSMutableArray();
				}
				headerDataSourceArray.Add(new HeaderDataSourceTemplate(LocalizationExtensions.ForKey("SELECT & ERASE"), sharedImage.SELECT_ERASE_BG, isOpen));
				headerDataSourceArray.Add(new HeaderDataSourceTemplate(LocalizationExtensions.ForKey("CROP"), sharedImage.CROP_BG, isOpen));
				headerDataSourceArray.Add(new HeaderDataSourceTemplate(LocalizationExtensions.ForKey("CLONING TOOL"), sharedImage.CLONE_BG, isOpen));
			}
		}
	}


	/// <summary>
	/// One section header: its title, a background image with a gradient applied, and the isOpen
	/// flag passed to the header cell when it is drawn.
	/// </summary>
	public class HeaderDataSourceTemplate : NSObject
	{
		public string headerTitle;
		public NSImage headerBackgroundImage;
		public bool isOpen;

		public HeaderDataSourceTemplate(string title, NSImage backgroundImage, bool isHeaderOpen)
		{
			headerTitle = title;

			// The processed CGImage is wrapped at the source image's size, so it displays at the
			// original dimensions.
			headerBackgroundImage = new NSImage(gradientImage(backgroundImage), backgroundImage.Size);
			isOpen = isHeaderOpen;
		}

		CGImage gradientImage(NSImage image)
		{
			// The bitmap context takes this size truncated to whole pixels.
			var rect = CGRect.FromLTRB(0, 0, image.Size.Width, image.Size.Height);

			var black = NSColor.FromRgba(0, 0, 0, 1).CGColor;
			var clear = NSColor.FromRgba(0, 0, 0, 0).CGColor;
			var ctColors = new[] { black, clear };
			nfloat[] locations = { 0, 1 };

			var gradient = new CGGradient(CGColorSpace.CreateDeviceRGB(), ctColors, locations);

			var start = CGPoint.Empty;
			// The gradient goes from opaque black at x = 0 to clear at the horizontal middle; for
			// a 280-wide image that is x = 0 to 140. Only DrawsBeforeStartLocation is set, so
			// nothing is extended past the end point.
			var end = new CGPoint(rect.GetMidX() , 0);
			// The context is disposed when the block ends; the image is taken from it before that.
			using (var context = CGBitmapContextExtensions.CreateRgbaBitmapContext((int)rect.Width, (int)rect.Height))
			{
				context.DrawImage(rect, image.CGImage);
				context.Clip();
				context.DrawLinearGradient(gradient, start, end, CGGradientDrawingOptions.DrawsBeforeStartLocation);
				return context.ToImage();
			}
		}
	}
}
