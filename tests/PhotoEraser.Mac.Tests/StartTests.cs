/*
 * Drives the app's start-up, home screen, menus, About window and window closing through the
 * shared App helper, then checks titles, button states, menu items and the lines the app prints.
 * Most tests call App.Home or App.Open first so each begins from a known screen. App.Answer feeds
 * scripted replies while an action runs and returns the printed text, in which "Window: ..." and
 * "Open: ..." lines show windows shown and pages opened. One test starts the built program as a
 * child process and works only through its standard input and output. Hover fakes mouse enter and
 * exit events on a button's tracking area.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AppKit;
using Foundation;
using Xunit;

namespace PhotoEraser.Mac.Tests
{
	/// <summary>The start, splash, menus, home screen and About window.</summary>
	public class StartTests
	{
		/// <summary>
		/// Read from App.Window at each use, so it follows whichever window App holds at that
		/// moment.
		/// </summary>
		NSView HomeScreen => App.Window._homeScreenContentView;

		[Fact]
		public void StartShowsTheSplashWithMenusOffThenTheHomeScreenTitledForTheBrand()
		{
			// The splash assertions check what App recorded while the splash was up, then that no
			// splash window is still visible afterwards.
			App.Start();
			Assert.Contains("Window: Photo Eraser", App.SplashOutput);
			Assert.False(App.MenusEnabledDuringSplash);
			Assert.DoesNotContain(NSApplication.SharedApplication.Windows, w => w is PERSplashWindow && w.IsVisible);
			// A quit from the Dock before the splash ends finds no main window and nothing to save.
			Assert.Equal(NSApplicationTerminateReply.Now, new AppDelegate().ApplicationShouldTerminate(NSApplication.SharedApplication));
			// Only after App.Home does the main window carry the brand title; on the home screen
			// the toolbar is hidden while the app menu is enabled.
			App.Home();
			Assert.Equal("solneVo Photo Eraser", App.Window.Title);
			Assert.False(HomeScreen.Hidden);
			Assert.False(App.Window.Toolbar.Visible);
			Assert.True(App.Delegate.menuPhotoEraser.Enabled);
			Assert.NotNull(App.MenuItem("Quit Photo Eraser"));
			Assert.NotNull(App.MenuItem("About Photo Eraser"));
		}

		[Fact]
		public void TheProgramShowsItsWindowAndQuitsCleanlyAtTheEndOfInput()
		{
			// Runs the built program in its own process instead of this test's app instance, so
			// the whole path from start to exit is exercised.
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PhotoEraser.Mac.dll")) {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};
			// HOME points at a new folder so the child starts without settings or recent files
			// left by earlier runs.
			start.Environment["HOME"] = App.NewFolder();
			using (var process = Process.Start(start)) {
				// "Homepage" is the only input line; the later check for an "Open:" line shows the
				// program acted on it.
				process.StandardInput.WriteLine("Homepage");
				// Closing input gives the end of input the program must answer by exiting with
				// code 0; ReadToEnd returns once the child closes its output, and WaitForExit then
				// allows 20 seconds.
				process.StandardInput.Close();
				var printed = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(20000));
				Assert.Equal(0, process.ExitCode);
				Assert.Contains("Window: solneVo Photo Eraser", printed);
				Assert.Contains("Open: https://www.example.com/", printed);
			}
		}

		[Fact]
		public void HomeScreenTabsSelectAndSwitchPanes()
		{
			App.Home();
			var recentFiles = PERRecentFileBrowserController.sharedObject().View;
			// The Homepage button sits in a pane, so HiddenOrHasHiddenAncestor shows whether that
			// pane is showing: Help and Tutorials leave it visible, Recent Files hides it.
			var homepage = App.Button(HomeScreen, "Homepage");

			App.Button(HomeScreen, "Help").PerformClick(null);
			Assert.False(homepage.HiddenOrHasHiddenAncestor);
			Assert.True(recentFiles.Hidden);
			Assert.Equal(NSCellStateValue.On, App.Button(HomeScreen, "Help").State);
			Assert.Equal(NSCellStateValue.Off, App.Button(HomeScreen, "Recent Files").State);

			App.Button(HomeScreen, "Tutorials").PerformClick(null);
			Assert.Equal(NSCellStateValue.On, App.Button(HomeScreen, "Tutorials").State);
			Assert.Equal(NSCellStateValue.Off, App.Button(HomeScreen, "Help").State);
			Assert.False(homepage.HiddenOrHasHiddenAncestor);

			App.Button(HomeScreen, "Recent Files").PerformClick(null);
			Assert.False(recentFiles.Hidden);
			Assert.True(homepage.HiddenOrHasHiddenAncestor);
		}

		[Fact]
		public void OpenTabShowsTheOpenPanelAndNeverStaysSelected()
		{
			App.Home();
			// The newline answers the open panel, and App.Run(0.3) pumps the run loop so the panel
			// has time to appear and print its prompt.
			var printed = App.Answer("\n", () => {
				App.Button(HomeScreen, "Open...").PerformClick(null);
				App.Run(0.3);
			});
			Assert.Contains("to open", printed);
			// The Open tab acts as a command, so its state is Off again once the panel is done.
			Assert.Equal(NSCellStateValue.Off, App.Button(HomeScreen, "Open...").State);
		}

		/// <summary>
		/// Single throws unless the view has exactly one tracking area; its owner gets a synthetic
		/// MouseEntered carrying the area's handle, and for MouseExited an exit event follows, so a
		/// view always passes through entered first.
		/// </summary>
		static void Hover(NSView view, NSEventType type)
		{
			var area = view.TrackingAreas().Single();
			((NSResponder)area.Owner).MouseEntered(NSEvent.EnterExitEvent(NSEventType.MouseEntered, default, 0, 0, 0, null, 0, (nint)area.Handle, IntPtr.Zero));
			if (type == NSEventType.MouseExited)
				((NSResponder)area.Owner).MouseExited(NSEvent.EnterExitEvent(NSEventType.MouseExited, default, 0, 0, 0, null, 0, (nint)area.Handle, IntPtr.Zero));
		}

		[Fact]
		public void AHoverLeavesOnlyTheButtonOfTheVisiblePaneHighlighted()
		{
			App.Home();
			App.Button(HomeScreen, "Recent Files").PerformClick(null);
			// The Open, Recent Files and Help buttons are the home screen's own buttons that follow the mouse.
			var paneButtons = App.Window._homeScreenContentView.Subviews.OfType<NSButton>().Where(b => b.TrackingAreas().Length > 0).ToArray();
			// The indexes rely on subview order as the comment above gives it: 1 is Recent Files,
			// 2 is Help.
			var recentFileBtn = paneButtons[1];
			var helpBtn = paneButtons[2];

			// With Recent Files the visible pane, Help turns On only while the mouse is over it,
			// and leaving gives the highlight back to Recent Files.
			Hover(recentFileBtn, NSEventType.MouseExited);
			Hover(helpBtn, NSEventType.MouseEntered);
			Assert.Equal(NSCellStateValue.On, helpBtn.State);
			Hover(helpBtn, NSEventType.MouseExited);
			Assert.Equal(NSCellStateValue.On, recentFileBtn.State);
			Assert.Equal(NSCellStateValue.Off, helpBtn.State);

			// Once Help is the visible pane, exit events on both buttons leave Help On and Recent
			// Files Off.
			App.Button(HomeScreen, "Help").PerformClick(null);
			Hover(helpBtn, NSEventType.MouseExited);
			Hover(recentFileBtn, NSEventType.MouseExited);
			Assert.Equal(NSCellStateValue.On, helpBtn.State);
			Assert.Equal(NSCellStateValue.Off, recentFileBtn.State);
		}

		[Fact]
		public void HelpPaneOpensTheSupportPagesAndHighlightsOnHover()
		{
			App.Home();
			App.Button(HomeScreen, "Help").PerformClick(null);
			var homepage = App.Button(HomeScreen, "Homepage");
			var constants = PERConstants.sharedObject();

			// An empty reply only captures what each click prints.
			Assert.Contains("Open: https://www.example.com/", App.Answer("", () => homepage.PerformClick(null)));
			Assert.Contains("Open: https://www.example.com/support", App.Answer("", () => App.Button(HomeScreen, "Technical Support").PerformClick(null)));
			Assert.Contains("Open: https://www.example.com/community", App.Answer("", () => App.Button(HomeScreen, "Community Support").PerformClick(null)));

			Hover(homepage, NSEventType.MouseEntered);
			// The title's foreground color at index 0 changes to the pressed color from
			// PERConstants on entry and back to white on exit.
			Assert.Equal(constants.helpButtonPressedColor, homepage.AttributedTitle.GetAttribute(NSStringAttributeKey.ForegroundColor, 0, out _));
			Hover(homepage, NSEventType.MouseExited);
			Assert.Equal(NSColor.White, homepage.AttributedTitle.GetAttribute(NSStringAttributeKey.ForegroundColor, 0, out _));
		}

		[Fact]
		public void AboutWindowIsModalShowsTheVersionAndEndsByItsButtonOrResigningActive()
		{
			App.Home();
			PERAboutWindow about = null;
			// look runs as the first reply while About is the key window, so it captures the
			// window before answering "Homepage"; the later replies press Privacy Policy and then
			// Close.
			Func<string> look = () => {
				about = (PERAboutWindow)NSApplication.SharedApplication.KeyWindow;
				return "Homepage";
			};
			var printed = App.Answer(new[] { look, () => "Privacy Policy", () => "Close" }, () => App.Menu("About Photo Eraser"));
			Assert.Contains("Window: About Photo Eraser", printed);
			Assert.StartsWith("Version 1.0", App.Find<NSTextField>(about.ContentView).StringValue);
			Assert.Contains("Open: https://www.example.com/\n", printed);
			Assert.Contains("Open: https://www.example.com/privacy", printed);
			Assert.False(about.IsVisible);

			// The popup and the Help pane's About button open the same window, each closed by a
			// "Close" reply.
			Assert.Contains("Window: About Photo Eraser", App.Answer("Close\n", () => App.Popup("About")));
			App.Button(HomeScreen, "Help").PerformClick(null);
			Assert.Contains("Window: About Photo Eraser", App.Answer("Close\n", () => App.Button(HomeScreen, "About").PerformClick(null)));

			// resign deactivates the app while About is modal; the second reply throws if it is
			// ever asked for, so the test fails if the modal session outlives deactivation.
			Func<string> resign = () => {
				about = (PERAboutWindow)NSApplication.SharedApplication.KeyWindow;
				NSApplication.SharedApplication.Deactivate();
				return "";
			};
			App.Answer(new[] { resign, () => throw new InvalidOperationException("still modal") }, () => App.Menu("About Photo Eraser"));
			// Reactivates the app so later tests run with it active.
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
			Assert.False(about.IsVisible);
		}

		[Fact]
		public void MenusGoHomeShowRecentFilesOpenTheHomepageAndQuit()
		{
			// Opening a picture hides the home screen; Home brings it back, and there Save, Home,
			// Undo and Redo are disabled.
			var image = App.Picture(Path.Combine(App.NewFolder(), "menus.png"));
			App.Open(image);
			Assert.True(App.Window._homeScreenContentView.Hidden);
			App.Menu("Home");
			Assert.False(App.Window._homeScreenContentView.Hidden);
			foreach (var title in new[] { "Save", "Home", "Undo", "Redo" })
				Assert.False(App.MenuItem(title).Enabled, title);

			App.Open(image);
			App.Menu("Open Recent");
			Assert.False(App.Window._homeScreenContentView.Hidden);
			Assert.Contains("Open: https://www.example.com/", App.Answer("", () => App.Menu("Homepage")));

			// Counts WillTerminate notifications so the Quit item is seen to end the app exactly
			// once.
			var quits = 0;
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(NSApplication.WillTerminateNotification), n => quits++);
			App.Menu("Quit Photo Eraser");
			Assert.Equal(1, quits);
		}

		[Fact]
		public void CloseButtonGoesHomeFromTheEditorAndQuitsFromHomeAndTheDockBringsTheWindowBack()
		{
			App.Open(App.Picture(Path.Combine(App.NewFolder(), "close.png")));
			var quits = 0;
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(NSApplication.WillTerminateNotification), n => quits++);

			// From the editor the first close only returns home; a second close from home hides
			// the window and terminates, and ApplicationShouldHandleReopen shows it again.
			App.Window.PerformClose(null);
			Assert.True(App.Window.IsVisible);
			Assert.False(App.Window._homeScreenContentView.Hidden);
			Assert.Equal(0, quits);

			App.Window.PerformClose(null);
			Assert.False(App.Window.IsVisible);
			Assert.Equal(1, quits);

			Assert.True(App.Delegate.ApplicationShouldHandleReopen(NSApplication.SharedApplication, false));
			Assert.True(App.Window.IsVisible);
		}
	}
}
