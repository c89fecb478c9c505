/*
 * Drives the main window's editor through the App helpers, as a user would. Each test writes a
 * fresh PNG to its own folder, opens it, and acts through the menus, toolbar, tools panel and
 * canvas mouse events. It then checks the canvas image, the modified flag, the undo state and
 * which panels show. The lines passed to App.Answer are the replies that open and save panels and
 * alerts read from the console, in order. Erase, Clone and Crop are shared steps that later tests
 * chain, so they leave the canvas in the state those tests build on.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Xunit;

namespace PhotoEraser.Mac.Tests
{
	/// <summary>The editor in the main window: opening, erasing, cloning, cropping, undo, saving and the bar.</summary>
	public class EditorTests
	{
		/// <summary>
		/// The select-and-erase subpanel's view; its Brush Select and Erase buttons are looked up
		/// by title.
		/// </summary>
		static NSView SelectPanel => PERSelectEraseSubpanelViewController.sharedObject().View;
		static NSView RightPanel => App.ToolsPanel.Superview;
		/// <summary>
		/// The editor's folder browser view, whose file array controller lists the shown folder's
		/// images.
		/// </summary>
		static FileBrowserView Browser => App.Window._editorViewController.fileBrowserControler.View;

		/// <summary>
		/// Brushes three strokes across the dark disc, at rows 130, 150 and 170 from x 180 to 220,
		/// then erases the selection.
		/// </summary>
		static void Erase()
		{
			App.Button(SelectPanel, "Brush Select").PerformClick(null);
			foreach (var y in new[] { 130, 150, 170 })
				App.Drag((180, y), (220, y));
			App.Button(SelectPanel, "Erase").PerformClick(null);
			// The PhotoEraser menu is off while an erase runs, so its return marks the end;
			// without this wait the next step would act on an image still being erased.
			App.RunUntil(() => App.Delegate.menuPhotoEraser.Enabled);
		}

		/// <summary>
		/// Opens the cloning section, sets the source with a one-point drag at (110, 100), then
		/// paints with a short stroke at (300, 100) to (305, 100).
		/// </summary>
		static void Clone()
		{
			App.ClickHeader("CLONING TOOL");
			App.Drag((110, 100));
			// The 190-pixel offset means the painted pixels come from around x 110, across the
			// stripes, which is why pixel (300, 100) changes later on.
			App.Drag((300, 100), (305, 100));
		}

		/// <summary>
		/// Chooses the crop format by its index in the pop-up menu, drags the crop box in image
		/// pixels and confirms it with the CROP button.
		/// </summary>
		static void Crop(int format, params (double, double)[] drag)
		{
			App.ClickHeader("CROP");
			var formats = App.Find<NSPopUpButton>(PERCropSubpanelViewController.sharedObject().View);
			formats.Menu.PerformActionForItem(format);
			App.Drag(drag);
			App.Button(PERCropSubpanelViewController.sharedObject().View, "CROP").PerformClick(null);
		}

		[Fact]
		public void OpeningFromTheMenuThePopupOrTheBrowserShowsTheImageInTheEditor()
		{
			var folder = App.NewFolder();
			var a = App.Picture(Path.Combine(folder, "a.png"));
			var b = App.Picture(Path.Combine(folder, "b.png"), 300, 200, (x, y) => App.Blue);
			App.Home();

			// The open panel prints a prompt containing "to open" and reads the typed path; the
			// opened image must match the file pixel for pixel.
			Assert.Contains("to open", App.Answer(a + "\n", () => App.Menu("Open...")));
			Assert.Equal(App.Pixels(a), App.Pixels(App.Canvas.Image));
			// Opening an image enables Save and Home and shows the bar, the tools panel and the
			// toolbar.
			Assert.True(App.MenuItem("Save").Enabled && App.MenuItem("Home").Enabled);
			Assert.False(PERBottomBarView.sharedObject().Hidden);
			Assert.False(RightPanel.Hidden);
			Assert.True(App.Window.Toolbar.Visible);

			App.Answer(b + "\n", () => App.Popup("Open"));
			Assert.Equal(b, App.Canvas.FilePath.Path);
			// Answering the Open Folder button with the folder opens a.png, as the next assertion
			// expects.
			App.Answer(folder + "\n", () => App.Button(Browser, "Open Folder").PerformClick(null));
			Assert.Equal(a, App.Canvas.FilePath.Path);

			var empty = App.NewFolder();
			// A folder with no images prints a message. A missing file or a blank answer must
			// leave a.png open.
			Assert.Contains("This folder holds no image", App.Answer(empty + "\n", () => App.Menu("Open...")));
			App.Answer(Path.Combine(empty, "gone.png") + "\n", () => App.Menu("Open..."));
			App.Answer("\n", () => App.Menu("Open..."));
			Assert.Equal(a, App.Canvas.FilePath.Path);
		}

		[Fact]
		public void ErasingASelectionFillsItWhileTheOverlayShowsAndTheMenusAreOff()
		{
			App.Open(App.Picture(Path.Combine(App.NewFolder(), "erase.png")));
			App.Button(SelectPanel, "Brush Select").PerformClick(null);
			foreach (var y in new[] { 130, 150, 170 })
				App.Drag((180, y), (220, y));

			App.Button(SelectPanel, "Erase").PerformClick(null);
			// The menus turn off and an activity indicator shows while the erase runs; both are
			// checked before the run loop gets a chance to finish it.
			Assert.False(App.Delegate.menuPhotoEraser.Enabled);
			Assert.NotNull(App.Find<ActivityIndicator>(App.Window.ContentView));
			App.RunUntil(() => App.Delegate.menuPhotoEraser.Enabled);

			Assert.Empty(App.Views(App.Window.ContentView).OfType<ActivityIndicator>());
			// Pixel (200, 150) is the disc's centre; column 200 is a red stripe (200 / 10 = 20,
			// even), so the fill must come within 40 of red.
			Assert.True(App.Distance(App.Pixels(App.Canvas.Image)[200, 150], App.Red) <= 40);
			Assert.True(App.Canvas.IsModified);
			Assert.True(App.ToolbarButton("Undo").Enabled && App.MenuItem("Undo").Enabled);
		}

		[Fact]
		public void CloneStrokesAndConfirmedCropsChangeTheImage()
		{
			App.Open(App.Picture(Path.Combine(App.NewFolder(), "clone.png")));
			var before = App.Pixels(App.Canvas.Image);
			Clone();
			Assert.Same(App.Canvas.CloneTool, App.Canvas.SelectedTool);
			var after = App.Pixels(App.Canvas.Image);
			// Row 100 is cloned over while row 200 is far outside the stroke and stays the same.
			Assert.NotEqual(before[300, 100], after[300, 100]);
			Assert.Equal(before[300, 200], after[300, 200]);

			// A 200 by 150 drag with format 2 is expected to give a 150x150 image whose top-left
			// pixel was pixel (50, 50) before the crop.
			Crop(2, (50, 50), (250, 200));
			Assert.Equal((150, 150), ((int)App.Canvas.Image.Width, (int)App.Canvas.Image.Height));
			Assert.Equal(after[50, 50], App.Pixels(App.Canvas.Image)[0, 0]);
			Assert.True(App.Canvas.IsModified);
		}

		[Fact]
		public void UndoAndRedoStepThroughEraseCloneAndCropFromTheToolbarAndTheEditMenu()
		{
			App.Open(App.Picture(Path.Combine(App.NewFolder(), "undo.png")));
			// Holds the original image and then the image after each of erase, clone and crop, so
			// states[3] is the final crop.
			var states = new System.Collections.Generic.List<CGImage> { App.Canvas.Image };
			Assert.False(App.ToolbarButton("Undo").Enabled || App.MenuItem("Undo").Enabled);
			Erase();
			states.Add(App.Canvas.Image);
			Clone();
			states.Add(App.Canvas.Image);
			Crop(2, (0, 0), (100, 100));
			states.Add(App.Canvas.Image);

			// A single undo returns the clone's exact image object; two more undos, from the menu
			// and then the toolbar, reach the original image and clear the modified flag.
			App.ToolbarButton("Undo").PerformClick(null);
			Assert.Same(states[2], App.Canvas.Image);
			Assert.True(App.ToolbarButton("Redo").Enabled && App.MenuItem("Redo").Enabled);
			App.Menu("Undo");
			App.ToolbarButton("Undo").PerformClick(null);
			Assert.Same(states[0], App.Canvas.Image);
			Assert.False(App.ToolbarButton("Undo").Enabled || App.MenuItem("Undo").Enabled);
			Assert.False(App.Canvas.IsModified);

			// Three redos, from the menu, the toolbar and the menu again, return to the cropped
			// image and leave nothing to redo.
			App.Menu("Redo");
			App.ToolbarButton("Redo").PerformClick(null);
			App.Menu("Redo");
			Assert.Same(states[3], App.Canvas.Image);
			Assert.False(App.ToolbarButton("Redo").Enabled || App.MenuItem("Redo").Enabled);
			Assert.True(App.Canvas.IsModified);
		}

		[Fact]
		public void SavingWritesEachFormatAsTheEditedImageAndTheBrowserShowsIt()
		{
			var folder = App.NewFolder();
			App.Open(App.Picture(Path.Combine(folder, "photo.png")));
			// Crops a 100x100 square around the dark disc, so the saved files are compared over
			// 100 by 100 pixels.
			Crop(2, (150, 120), (250, 220));
			var saves = new Action[] { () => App.ToolbarButton("Save").PerformClick(null), () => App.Popup("Save"), () => App.Menu("Save") };

			// A blank answer to the save panel writes nothing, but the printed prompt shows the
			// suggested name photo_fixed.png.
			var printed = App.Answer("\n", () => App.Menu("Save"));
			Assert.Contains("photo_fixed.png", printed);
			var extensions = new[] { "png", "gif", "tif", "tiff", "ico", "bmp", "jpg", "jpeg" };
			// Rotates through the toolbar button, the pop-up and the menu (i % 3), so each way of
			// saving writes at least two formats.
			for (int i = 0; i < extensions.Length; i++) {
				var edited = App.Pixels(App.Canvas.Image);
				var saved = Path.Combine(folder, "saved." + extensions[i]);
				App.Answer("saved." + extensions[i] + "\n", saves[i % saves.Length]);
				var pixels = App.Pixels(saved);
				var distances = Enumerable.Range(0, 100).SelectMany(x => Enumerable.Range(0, 100).Select(y => App.Distance(edited[x, y], pixels[x, y])));
				// JPEG blurs the colours across the stripes' edges.
				if (extensions[i].StartsWith("jp"))
					Assert.True(distances.Average() < 30, extensions[i]);
				else
					Assert.True(distances.All(d => d == 0), extensions[i]);
			}

			// A webp name must produce no file.
			App.Answer("saved.webp\n", () => App.Menu("Save"));
			Assert.False(File.Exists(Path.Combine(folder, "saved.webp")));
			// The browser must list a file saved into the folder it shows.
			var names = ((NSArray)Browser.fileArrayController.Content).Select(model => ((FileBrowserModel)model).fileName);
			Assert.Contains("saved.bmp", names);
		}

		[Fact]
		public void UnsavedWorkIsAskedForBeforeGoingHomeOpeningClosingAndQuitting()
		{
			var folder = App.NewFolder();
			var other = App.Picture(Path.Combine(folder, "other.png"));
			App.Open(App.Picture(Path.Combine(folder, "work.png")));
			Clone();

			// Cancel on the save warning leaves the editor up, so the home screen stays hidden. It
			// also stops Open before its panel prompts and stops the window from closing.
			Assert.Contains("Save Warning", App.Answer("Cancel\n", () => App.Menu("Home")));
			Assert.True(App.Window._homeScreenContentView.Hidden);
			Assert.DoesNotContain("to open", App.Answer("Cancel\n", () => App.Menu("Open...")));
			App.Answer("Cancel\n", () => App.Window.PerformClose(null));
			Assert.True(App.Canvas.IsModified);

			var quits = 0;
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(NSApplication.WillTerminateNotification), n => quits++);
			// Save followed by a blank file name, and then a plain Cancel, must both stop the
			// quit, so no will-terminate notification arrives.
			App.Answer("Save\n\n", () => App.Menu("Quit Photo Eraser"));
			Assert.Equal(0, quits);
			App.Answer("Cancel\n", () => App.Menu("Quit Photo Eraser"));
			Assert.Equal(0, quits);
			Assert.True(App.Canvas.IsModified);

			// Save, then the name kept.png, writes the work beside the original before the open
			// panel takes the other path.
			App.Answer("Save\nkept.png\n" + other + "\n", () => App.Menu("Open..."));
			Assert.True(File.Exists(Path.Combine(folder, "kept.png")));
			Assert.Equal(other, App.Canvas.FilePath.Path);

			Clone();
			// No Thanks lets the close go through to the home screen and drops the unsaved
			// changes.
			App.Answer("No Thanks\n", () => App.Window.PerformClose(null));
			Assert.False(App.Window._homeScreenContentView.Hidden);
			Assert.False(App.Canvas.IsModified);
		}

		[Fact]
		public void TheBarHidesAndShowsTheToolsPanelAndTheFileBrowser()
		{
			App.Open(App.Picture(Path.Combine(App.NewFolder(), "bar.png")));
			var toggles = PERBottomBarView.sharedObject().Subviews.OfType<NSButton>().ToArray();

			// Bar buttons are taken in order: the second toggles the tools panel and the first
			// toggles the bottom file browser.
			toggles[1].PerformClick(null);
			Assert.True(RightPanel.Hidden);
			toggles[1].PerformClick(null);
			Assert.False(RightPanel.Hidden);
			// The window's own right-panel button, first of its editor layer's buttons, shows the
			// panel the bar hid; the bar's toggle, left off, then asks to show a shown panel.
			var panelButton = App.Window.ContentView.Subviews[0].Subviews.OfType<NSButton>().First();
			toggles[1].PerformClick(null);
			panelButton.PerformClick(null);
			Assert.False(RightPanel.Hidden);
			toggles[1].PerformClick(null);
			Assert.False(RightPanel.Hidden);

			toggles[0].PerformClick(null);
			Assert.False(App.Window._editorViewController.IsBottomPanelVisible);
			toggles[0].PerformClick(null);
			Assert.True(App.Window._editorViewController.IsBottomPanelVisible);
		}

		[Fact]
		public void TheCanvasMapsWindowPointsToImagePixelsAndAnotherImageClearsTheHistory()
		{
			var folder = App.NewFolder();
			App.Open(App.Picture(Path.Combine(folder, "map.png")));
			App.Button(SelectPanel, "Brush Select").PerformClick(null);
			App.Canvas.SelectAndEraseTool.BrushSize = 1;

			// The 400x300 picture is shown at zoom 2. A point 201 by 101 window points from the
			// canvas origin halves to pixel (100, 50), and with a brush size of 1 it must be the
			// only pixel selected.
			Assert.Equal((nfloat)2, App.Canvas.ZoomScale);
			var origin = App.Canvas.ConvertPointToView(CGPoint.Empty, null);
			var click = new CGPoint(origin.X + 201, origin.Y + 101);
			App.Canvas.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, click, 0, 0, 0, null, 0, 1, 1));
			App.Canvas.MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, click, 0, 0, 0, null, 0, 1, 1));
			var mask = App.Pixels(App.Canvas.SelectAndEraseTool.GrayscaleMaskImage);
			Assert.Equal(255, mask[100, 50].R);
			Assert.Equal(1, Enumerable.Range(0, 400).Sum(x => Enumerable.Range(0, 300).Count(y => mask[x, y].R == 255)));

			Clone();
			Assert.True(PERUndoRedoController.sharedObject().CanUndo());
			// Opening another image, with the changes declined, clears the undo history and turns
			// off the toolbar's Undo.
			App.Answer("No Thanks\n" + App.Picture(Path.Combine(folder, "next.png")) + "\n", () => App.Menu("Open..."));
			Assert.False(PERUndoRedoController.sharedObject().CanUndo());
			Assert.False(App.ToolbarButton("Undo").Enabled);
		}
	}
}
