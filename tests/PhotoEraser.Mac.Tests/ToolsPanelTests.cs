/*
 * Opens a picture, then drives the tools panel's accordion headers and its select-and-erase, crop
 * and cloning sub-panels through their buttons, sliders and popups, checking the canvas tools'
 * state afterwards. The sub-panel views come from the controllers' shared instances and buttons in
 * them are found by title. Selection is read from the select tool's grayscale mask.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Xunit;

namespace PhotoEraser.Mac.Tests
{
	/// <summary>The tools panel's accordion and its select and erase, crop and cloning sub-panels.</summary>
	public class ToolsPanelTests
	{
		/// <summary>
		/// Each property asks the controller's shared instance for its view at every use.
		/// </summary>
		static NSView SelectPanel => PERSelectEraseSubpanelViewController.sharedObject().View;
		static NSView CropPanel => PERCropSubpanelViewController.sharedObject().View;
		static NSView ClonePanel => PERCloneSubViewController.sharedObject().View;

		static void OpenPicture() => App.Open(App.Picture(Path.Combine(App.NewFolder(), "tools.png")));

		/// <summary>
		/// A mask pixel counts as selected only when its red value is exactly 255, so any other
		/// value counts as not selected.
		/// </summary>
		static bool Selected(int x, int y) => App.Pixels(App.Canvas.SelectAndEraseTool.GrayscaleMaskImage)[x, y].R == 255;

		[Fact]
		public void HeadersOpenTheirSectionAndTool()
		{
			OpenPicture();
			// A freshly opened picture starts with SELECT & ERASE open and its tool selected.
			Assert.Equal("SELECT & ERASE", App.OpenSection());
			Assert.Same(App.Canvas.SelectAndEraseTool, App.Canvas.SelectedTool);

			App.ClickHeader("CROP");
			Assert.Equal("CROP", App.OpenSection());
			Assert.Same(App.Canvas.CropTool, App.Canvas.SelectedTool);
			// Opening a section puts its sub-panel view inside the tools panel.
			Assert.Same(App.ToolsPanel, CropPanel.Superview);

			App.ClickHeader("CLONING TOOL");
			Assert.Equal("CLONING TOOL", App.OpenSection());
			Assert.Same(App.Canvas.CloneTool, App.Canvas.SelectedTool);

			// Clicking the open section's own header closes it, leaving none open.
			App.ClickHeader("CLONING TOOL");
			Assert.Null(App.OpenSection());
		}

		[Fact]
		public void AClickedRowIsTheHeaderThatStandsThereWithASectionOpenOrAllClosed()
		{
			OpenPicture();
			// Rows follow the current layout: with SELECT & ERASE open they are its header, its
			// sub-panel, CROP and CLONING TOOL, so row 1 keeps it open and row 2 opens CROP; with
			// CROP open row 1 is its own header and closes it; with all closed row 2 is CLONING
			// TOOL.
			App.ClickRow(1);
			Assert.Equal("SELECT & ERASE", App.OpenSection());
			App.ClickRow(2);
			Assert.Equal("CROP", App.OpenSection());
			App.ClickRow(1);
			Assert.Null(App.OpenSection());

			App.ClickRow(2);
			Assert.Equal("CLONING TOOL", App.OpenSection());
			App.ClickRow(0);
			Assert.Equal("SELECT & ERASE", App.OpenSection());
			App.ClickRow(3);
			Assert.Equal("CLONING TOOL", App.OpenSection());
		}

		[Fact]
		public void SelectAndEraseModesSelectAsTheirNamesSay()
		{
			OpenPicture();
			App.Button(SelectPanel, "Brush Select").PerformClick(null);
			// A Brush Select stroke along y=50 selects (100,50); a vertical Brush Erase stroke
			// through x=100 then clears that point while (60,50) stays selected.
			App.Drag((50, 50), (150, 50));
			Assert.True(Selected(100, 50));
			App.Button(SelectPanel, "Brush Erase").PerformClick(null);
			App.Drag((100, 20), (100, 80));
			Assert.False(Selected(100, 50));
			Assert.True(Selected(60, 50));

			App.Button(SelectPanel, "Cutter").PerformClick(null);
			App.Button(SelectPanel, "Rectangle").PerformClick(null);
			// The rectangle from (200,200) to (260,260) covers (259,201) but not (265,230).
			App.Drag((200, 200), (260, 260));
			Assert.True(Selected(230, 230) && Selected(259, 201));
			Assert.False(Selected(265, 230));

			App.Button(SelectPanel, "Polygon").PerformClick(null);
			// Polygon adds a vertex per click and closes on the double click at (340,180); before
			// that nothing is selected, and (310,170) lies outside the triangle since its edges at
			// y=170 span about x 335 to 345.
			App.Mouse(NSEventType.LeftMouseDown, 300, 100);
			App.Mouse(NSEventType.LeftMouseDown, 380, 100);
			Assert.False(Selected(340, 120));
			App.Mouse(NSEventType.LeftMouseDown, 340, 180, 2);
			Assert.True(Selected(340, 120));
			Assert.False(Selected(310, 170));

			App.Button(SelectPanel, "Curve").PerformClick(null);
			// The curve drag traces a square loop ending next to its start, enclosing (50,240).
			App.Drag((20, 200), (80, 200), (80, 280), (20, 280), (20, 201));
			Assert.True(Selected(50, 240));
		}

		[Fact]
		public void TheBrushSizeFollowsTheStepperAndTheSliderAndEraseFollowsTheSelection()
		{
			OpenPicture();
			App.Button(SelectPanel, "Brush Select").PerformClick(null);
			var tool = App.Canvas.SelectAndEraseTool;
			var erase = App.Button(SelectPanel, "Erase");
			Assert.False(erase.Enabled);

			var size = tool.BrushSize;
			// "+" adds one to the size; setting the slider value and calling PerformClick sends
			// its action, so the tool takes 12 and the stepper's field shows "12px".
			App.Button(SelectPanel, "+").PerformClick(null);
			Assert.Equal(size + 1, tool.BrushSize);
			var slider = App.Find<PERSlider>(SelectPanel);
			slider.DoubleValue = 12;
			slider.PerformClick(null);
			Assert.Equal(12, tool.BrushSize);
			Assert.Equal("12px", App.Find<NSTextField>(App.Find<PERStepper>(SelectPanel)).StringValue);

			// With size 12, a stroke along y=100 reaches (100,105) but not (100,108), so its reach
			// lies between 5 and 8 pixels from the line.
			App.Drag((100, 100), (110, 100));
			Assert.True(Selected(100, 105) && !Selected(100, 108));
			Assert.True(erase.Enabled);
			erase.PerformClick(null);
			// Waits until the app menu is enabled again before checking that Erase is disabled
			// after erasing.
			App.RunUntil(() => App.Delegate.menuPhotoEraser.Enabled);
			Assert.False(erase.Enabled);
		}

		/// <summary>
		/// Picks a popup item by title through its menu, which sends that item's action.
		/// </summary>
		static void Format(string title)
		{
			var formats = App.Find<NSPopUpButton>(CropPanel);
			formats.Menu.PerformActionForItem(Array.FindIndex(formats.Menu.Items, i => i.Title == title));
		}

		/// <summary>
		/// Drags, then returns the crop rect's width over height; any drag yields the format's
		/// ratio.
		/// </summary>
		static double CropRatio(params (double, double)[] drag)
		{
			App.Drag(drag);
			var rect = App.Canvas.CropTool.CropRect;
			return rect.Width / rect.Height;
		}

		[Fact]
		public void CropFormatsKeepTheirRatioTurnWithTheOrientationAndTheCropButtonCrops()
		{
			OpenPicture();
			App.ClickHeader("CROP");
			Format("1:1");
			// The drag spans 200 by 150, yet the 1:1 format holds the ratio at 1 to three places.
			Assert.Equal(1, CropRatio((50, 50), (250, 200)), 3);

			App.Button(CropPanel, "Landscape").PerformClick(null);
			Format("16:9");
			Assert.Equal(16 / 9.0, CropRatio((0, 0), (320, 300)), 2);
			// In this sequence every orientation press swaps the popup between 16:9 and 9:16, and
			// the crop ratio follows.
			App.Button(CropPanel, "Portrait").PerformClick(null);
			Assert.Equal("9:16", App.Find<NSPopUpButton>(CropPanel).SelectedItem.Title);
			Assert.Equal(9 / 16.0, CropRatio((0, 0), (320, 300)), 2);
			App.Button(CropPanel, "Portrait").PerformClick(null);
			Assert.Equal("16:9", App.Find<NSPopUpButton>(CropPanel).SelectedItem.Title);
			App.Button(CropPanel, "Landscape").PerformClick(null);
			Assert.Equal("9:16", App.Find<NSPopUpButton>(CropPanel).SelectedItem.Title);

			Format("Original");
			// The drag runs up and left over 200 by 200; Original trims it to 4:3, so cropping
			// leaves a 200 by 150 image.
			Assert.Equal(4 / 3.0, CropRatio((390, 290), (190, 90)), 2);
			App.Button(CropPanel, "CROP").PerformClick(null);
			Assert.Equal((200, 150), ((int)App.Canvas.Image.Width, (int)App.Canvas.Image.Height));
		}

		[Fact]
		public void CloneSettingsReachTheCloneToolAndResetSourceChoosesANewSource()
		{
			OpenPicture();
			App.ClickHeader("CLONING TOOL");
			var tool = App.Canvas.CloneTool;
			Assert.True(tool.BrushSize > 0 && tool.Feather >= 0);

			var size = tool.BrushSize;
			App.Button(ClonePanel, "+").PerformClick(null);
			Assert.Equal(size + 1, tool.BrushSize);
			// The feather slider is the second PERSlider in the clone panel's view order.
			var feather = App.Views(ClonePanel).OfType<PERSlider>().ElementAt(1);
			feather.DoubleValue = 20;
			feather.PerformClick(null);
			Assert.Equal(20, tool.Feather);
			// Clicking Aligned clears IsAligned, so it is on before the click.
			App.Button(ClonePanel, "Aligned").PerformClick(null);
			Assert.False(tool.IsAligned);

			// A one-point drag sets the source to (50,60); after Reset Source empties it, the next
			// drag takes its start (150,160) as the source and leaves the pixels unchanged.
			App.Drag((50, 60));
			Assert.Equal(new CGPoint(50, 60), tool.SourceOrigin);
			App.Button(ClonePanel, "Reset Source").PerformClick(null);
			Assert.Equal(CGPoint.Empty, tool.SourceOrigin);
			var before = App.Pixels(App.Canvas.Image);
			App.Drag((150, 160), (20, 20));
			Assert.Equal(new CGPoint(150, 160), tool.SourceOrigin);
			Assert.Equal(before, App.Pixels(App.Canvas.Image));
		}
	}
}
