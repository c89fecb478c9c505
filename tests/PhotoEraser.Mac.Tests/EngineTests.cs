/*
 * Drives the select-and-erase and clone tools directly, feeding them mouse points already in image
 * pixels, with no window or canvas. SelectTool builds a sized selection tool and Stroke sends
 * down, drags and up in that order. The tests read results from the grayscale mask, where a red
 * channel of 255 marks a selected pixel, and from the images the tools return or hold. Colours are
 * compared with App.Distance, the sum of the channel differences.
 */
using System;
using System.Linq;
using CoreGraphics;
using SolneVo.Imaging.Utils;
using Xunit;

namespace PhotoEraser.Mac.Tests
{
	/// <summary>The select and erase and clone tools, driven as the canvas drives them, in image pixels.</summary>
	public class EngineTests
	{
		/// <summary>
		/// SetSize comes after the style and brush are set, giving the mask the image's width and
		/// height.
		/// </summary>
		static PERSelectAndEraseTool SelectTool(PERSelectEraseSubpanelViewController.SELECTION_TYPE style, int brushSize, int width = 400, int height = 300)
		{
			var tool = new PERSelectAndEraseTool { SelectionStyle = style, BrushSize = brushSize };
			tool.SetSize(width, height);
			return tool;
		}

		static void Stroke(PERTool tool, params (int X, int Y)[] points)
		{
			tool.MouseDown(new CGPoint(points[0].X, points[0].Y));
			foreach (var point in points.Skip(1))
				tool.MouseDragged(new CGPoint(point.X, point.Y));
			tool.MouseUp(new CGPoint(points.Last().X, points.Last().Y));
		}

		static bool Selected(PERSelectAndEraseTool tool, int x, int y) => App.Pixels(tool.GrayscaleMaskImage)[x, y].R == 255;

		[Fact]
		public void ErasingABrushedBlobFillsItWithTheStripesAndLeavesTheRest()
		{
			var image = App.Image(400, 300, App.Stripes);
			var tool = SelectTool(PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH, 16);
			// Seven strokes, at rows 126 to 174 every 8 rows and from x 176 to 224, with a
			// 16-pixel brush cover the dark disc of radius 20 at (200, 150).
			for (int y = 126; y <= 174; y += 8)
				Stroke(tool, (176, y), (224, y));
			var mask = App.Pixels(tool.GrayscaleMaskImage);

			var erased = App.Pixels(tool.Erase(image));

			int filled = 0, continuing = 0;
			for (int x = 0; x < 400; x++) {
				for (int y = 0; y < 300; y++) {
					var expected = x / 10 % 2 == 0 ? App.Red : App.Blue;
					// Pixels outside the mask must come back unchanged. Masked pixels must be near
					// red or blue, and at least nine in ten must match the stripe of their own
					// column.
					if (mask[x, y].R == 0) {
						Assert.Equal(App.Stripes(x, y), erased[x, y]);
						continue;
					}
					filled++;
					Assert.True(Math.Min(App.Distance(erased[x, y], App.Red), App.Distance(erased[x, y], App.Blue)) <= 40);
					if (App.Distance(erased[x, y], expected) <= 40)
						continuing++;
				}
			}
			Assert.True(filled > 1200);
			Assert.True(continuing >= filled * 9 / 10);
			// Erasing also clears the selection.
			Assert.True(tool.IsSelectionEmpty);
		}

		[Fact]
		public void EraseModeStrokesTakeSelectionAwayAndALassoSelectsItsInside()
		{
			var tool = SelectTool(PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH, 20, 100, 100);
			Stroke(tool, (20, 50), (80, 50));
			// FIX-style strokes take selection away: a vertical stroke at x 50 clears (50, 50),
			// while (30, 50) stays selected from the brush stroke.
			tool.SelectionStyle = PERSelectEraseSubpanelViewController.SELECTION_TYPE.FIX;
			Stroke(tool, (50, 30), (50, 70));
			Assert.True(Selected(tool, 30, 50));
			Assert.False(Selected(tool, 50, 50));

			tool = SelectTool(PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FREE, 20, 100, 100);
			// The lasso ends at (20, 21), one pixel from where it began, and the shape is expected
			// to close, selecting its inside up to (21, 79) and nothing outside it.
			Stroke(tool, (20, 20), (80, 20), (80, 80), (20, 80), (20, 21));
			Assert.True(Selected(tool, 50, 50));
			Assert.True(Selected(tool, 21, 79));
			Assert.False(Selected(tool, 90, 90));
			Assert.False(Selected(tool, 10, 50));
		}

		[Fact]
		public void MaskEdgesHoldAtTheBorderAndAnEmptySelectionErasesNothing()
		{
			var tool = SelectTool(PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH, 20, 50, 50);
			// A stroke that starts and ends outside the 50-pixel-wide image must still select both
			// edge columns, 0 and 49, on row 25.
			Stroke(tool, (-10, 25), (60, 25));
			Assert.True(Selected(tool, 0, 25));
			Assert.True(Selected(tool, 49, 25));
			Assert.False(Selected(tool, 25, 0));

			var image = App.Image(50, 50, App.Stripes);
			var empty = SelectTool(PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH, 20, 50, 50);
			Assert.True(empty.IsSelectionEmpty);
			// With nothing selected, Erase must return the same pixels.
			Assert.Equal(App.Pixels(image), App.Pixels(empty.Erase(image)));
		}

		/// <summary>Each pixel says where it was: red is x / 2, green is y.</summary>
		static Bgra8 Place(int x, int y) => App.Color((byte)(x / 2), (byte)y, 100);

		[Fact]
		public void CloneTakesItsSourceOnTheFirstClickThenPaintsItInASoftDiscKeepingTheOffsetWhenAligned()
		{
			var tool = new PERCloneTool { Image = App.Image(400, 300, Place), BrushSize = 20, Feather = 50 };
			// The first press only takes the source at (110, 100) and leaves the image untouched.
			tool.MouseDown(new CGPoint(110, 100));
			Assert.Equal(App.Pixels(tool.Image), App.Pixels(App.Image(400, 300, Place)));

			// Painting from (300, 100) keeps an offset of -190 in x, so (310, 100) shows the
			// source at (120, 100). At 12 pixels from the centre the disc blends the two, and at
			// 30 pixels the image is untouched.
			Stroke(tool, (300, 100), (310, 100));
			var painted = App.Pixels(tool.Image);
			Assert.True(App.Distance(painted[300, 100], Place(110, 100)) <= 3);
			Assert.True(App.Distance(painted[310, 100], Place(120, 100)) <= 3);
			var edge = painted[300, 112];
			Assert.True(App.Distance(edge, Place(300, 112)) > 3 && App.Distance(edge, Place(110, 112)) > 3, "the disc's edge blends");
			Assert.Equal(Place(300, 130), painted[300, 130]);

			// While aligned, a new stroke keeps the offset, so (300, 200) shows (110, 200).
			Stroke(tool, (300, 200));
			Assert.True(App.Distance(App.Pixels(tool.Image)[300, 200], Place(110, 200)) <= 3);

			// When not aligned, each new stroke starts again from the source point (110, 100).
			tool.IsAligned = false;
			Stroke(tool, (200, 250));
			Assert.True(App.Distance(App.Pixels(tool.Image)[200, 250], Place(110, 100)) <= 3);
		}
	}
}
