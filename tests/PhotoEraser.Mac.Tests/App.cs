using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using ImageIO;
using MobileCoreServices;
using SolneVo.Imaging;
using SolneVo.Imaging.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoEraser.Mac.Tests
{
	/// <summary>
	/// The app, started once as AppKit starts it, and the hands of its user: menus, buttons, the
	/// mouse on the canvas and the console answers to panels and alerts.
	/// </summary>
	static class App
	{
		public static readonly Bgra8 Red = Color(200, 40, 40);
		public static readonly Bgra8 Blue = Color(30, 160, 220);
		public static readonly Bgra8 Dark = Color(20, 20, 20);

		public static MainWindow Window { get; private set; }

		/// <summary>What the start printed, and whether the menus were on, while the splash showed.</summary>
		public static string SplashOutput { get; private set; }
		public static bool MenusEnabledDuringSplash { get; private set; }

		public static AppDelegate Delegate => (AppDelegate)NSApplication.SharedApplication.Delegate;
		public static PERImageDrawingView Canvas => PERImageDrawingView.sharedObject();

		public static void Start()
		{
			if (Window != null)
				return;
			SplashOutput = Answer("", () => {
				NSApplication.Init();
				NSBundle.MainBundle.LoadNibNamed("MainMenu", NSApplication.SharedApplication, out _);
				NSApplication.SharedApplication.FinishLaunching();
			});
			MenusEnabledDuringSplash = Delegate.menuPhotoEraser.Enabled;
			Run(1.7);
			Window = (MainWindow)NSApplication.SharedApplication.MainWindow;
		}

		public static void Run(double seconds) => NSRunLoop.Current.RunUntil(NSDate.FromTimeIntervalSinceNow(seconds));

		public static void RunUntil(Func<bool> done)
		{
			var end = DateTime.UtcNow.AddSeconds(30);
			while (!done() && DateTime.UtcNow < end)
				Run(0.05);
			Assert.True(done());
		}

		/// <summary>Runs the action while the console user types the lines; returns what was printed.</summary>
		public static string Answer(string lines, Action action) => Answer(new StringReader(lines), action);

		/// <summary>The same, each line typed being what the function says when the app reads it.</summary>
		public static string Answer(Func<string>[] lines, Action action) => Answer(new Typing(lines), action);

		class Typing : TextReader
		{
			readonly System.Collections.Generic.Queue<Func<string>> lines;

			public Typing(Func<string>[] lines) { this.lines = new System.Collections.Generic.Queue<Func<string>>(lines); }

			public override string ReadLine() => lines.Count > 0 ? lines.Dequeue()() : null;
		}

		static string Answer(TextReader lines, Action action)
		{
			var input = Console.In;
			var output = Console.Out;
			var printed = new StringWriter();
			Console.SetIn(lines);
			Console.SetOut(printed);
			try {
				action();
			} finally {
				Console.SetIn(input);
				Console.SetOut(output);
			}
			return printed.ToString();
		}

		/// <summary>Back on the home screen with nothing modified and the window shown.</summary>
		public static void Home()
		{
			Start();
			Answer("No Thanks\n", () => Delegate.gotoHome());
		}

		/// <summary>The image opened from File > Open, from the home screen.</summary>
		public static void Open(string path)
		{
			Home();
			Answer(path + "\n", () => Menu("Open..."));
			Assert.Equal(path, Canvas.FilePath.Path);
		}

		public static NSMenuItem MenuItem(string title, NSMenu menu = null)
		{
			return (menu ?? NSApplication.SharedApplication.MainMenu).Items
				.Select(i => i.Title == title ? i : i.Submenu == null ? null : MenuItem(title, i.Submenu))
				.FirstOrDefault(i => i != null);
		}

		public static void Menu(string title, NSMenu menu = null)
		{
			var item = MenuItem(title, menu);
			item.Menu.PerformActionForItem(Array.IndexOf(item.Menu.Items, item));
		}

		public static T Find<T>(NSView root, Func<T, bool> match = null) where T : NSView
		{
			var found = Views(root).OfType<T>().FirstOrDefault(v => match == null || match(v));
			Assert.NotNull(found);
			return found;
		}

		public static System.Collections.Generic.IEnumerable<NSView> Views(NSView root)
		{
			return new[] { root }.Concat(root.Subviews.SelectMany(Views));
		}

		public static NSButton Button(NSView root, string title) => Find<NSButton>(root, b => b.Title == title);

		/// <summary>The toolbar's button with the label, or the main window's pop-up menu item.</summary>
		public static NSButton ToolbarButton(string label) => (NSButton)Window.Toolbar.Items.First(i => i.Label == label).View;

		public static void Popup(string title) => Menu(title, ((NSPopUpButton)Window.Toolbar.Items[0].View).Menu);

		public static NSOutlineView ToolsPanel => Find<NSOutlineView>(Window.ContentView);

		/// <summary>A click on the tools panel's row, which is stacked from the top.</summary>
		public static void ClickRow(int row)
		{
			var view = ToolsPanel.Subviews[row];
			ToolsPanel.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, view.ConvertPointToView(new CGPoint(5, 5), null), 0, 0, 0, null, 0, 1, 1));
		}

		public static void ClickHeader(string title)
		{
			var headers = ToolsPanel.Subviews.Select((view, row) => (view, row)).Where(r => r.view is PERRightPanelheaderCell);
			ClickRow(headers.First(h => Find<NSTextField>(h.view).StringValue == title).row);
		}

		/// <summary>The title of the tools panel's open section, or null.</summary>
		public static string OpenSection()
		{
			var panel = ToolsPanel;
			return Enumerable.Range(0, (int)panel.RowCount).Select(row => panel.ItemAtRow(row))
				.OfType<HeaderDataSourceTemplate>().FirstOrDefault(header => panel.IsItemExpanded(header))?.headerTitle;
		}

		/// <summary>A mouse event at an image pixel of the canvas, as the window would deliver it.</summary>
		public static void Mouse(NSEventType type, double x, double y, int clicks = 1)
		{
			var canvas = Canvas;
			var scale = canvas.ZoomScale;
			var inView = new CGPoint((canvas.Bounds.Width - canvas.Image.Width * scale) / 2 + x * scale, (canvas.Bounds.Height - canvas.Image.Height * scale) / 2 + y * scale);
			var theEvent = NSEvent.MouseEvent(type, canvas.ConvertPointToView(inView, null), 0, 0, 0, null, 0, clicks, 1);
			if (type == NSEventType.LeftMouseDown)
				canvas.MouseDown(theEvent);
			else if (type == NSEventType.LeftMouseDragged)
				canvas.MouseDragged(theEvent);
			else
				canvas.MouseUp(theEvent);
		}

		/// <summary>Presses at the first point, drags through the others and lets go at the last.</summary>
		public static void Drag(params (double X, double Y)[] points)
		{
			Mouse(NSEventType.LeftMouseDown, points[0].X, points[0].Y);
			foreach (var point in points.Skip(1))
				Mouse(NSEventType.LeftMouseDragged, point.X, point.Y);
			Mouse(NSEventType.LeftMouseUp, points.Last().X, points.Last().Y);
		}

		public static Bgra8 Color(byte r, byte g, byte b) => new Bgra8 { R = r, G = g, B = b, A = 255 };

		public static int Distance(Bgra8 a, Bgra8 b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B);

		/// <summary>Vertical stripes 10 pixels wide, red and blue, with a dark disc of radius 20 at (200, 150).</summary>
		public static Bgra8 Stripes(int x, int y) => (x - 200) * (x - 200) + (y - 150) * (y - 150) <= 400 ? Dark : x / 10 % 2 == 0 ? Red : Blue;

		public static string NewFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "photo-eraser-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static CGImage Image(int width, int height, Func<int, int, Bgra8> color)
		{
			var pixels = new Bgra8[width, height];
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					pixels[x, y] = color(x, y);
			return pixels.GetImage(width, height);
		}

		/// <summary>A picture saved as PNG; a 400x300 striped one with a dark disc unless said.</summary>
		public static string Picture(string path, int width = 400, int height = 300, Func<int, int, Bgra8> color = null)
		{
			var data = new NSMutableData();
			var destination = CGImageDestination.Create(data, UTType.PNG, 1);
			destination.AddImage(Image(width, height, color ?? Stripes));
			destination.Close();
			data.Save(path, true);
			return path;
		}

		public static Bgra8[,] Pixels(CGImage image) => image.ToBGRA8((int)image.Width, (int)image.Height);

		public static Bgra8[,] Pixels(string path) => Pixels(CGImageSource.FromUrl(NSUrl.FromFilename(path)).CreateImage(0, null));
	}
}
