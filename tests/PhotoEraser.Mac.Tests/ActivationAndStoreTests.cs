/*
 * Drives the app through the App helper to check the visibility slider window, the save, activate
 * and update paths of the PHOTOERASER brand, and the store build's folder bookmarks. Tests switch
 * the brand or the store flag on the shared PERConstants object, and xUnit calls Dispose after
 * each test, which puts both back to FOTOPHIRE and off before the next test runs. ActivationStatus
 * reads the status plist that the activation prompts write under the user's Application Support
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using Foundation;
using Xunit;

namespace PhotoEraser.Mac.Tests
{
	/// <summary>
	/// What this build's brand and store flag don't reach: the image visibility window, the
	/// activation of brand PHOTOERASER, which the tests stay behind, and the store build's bookmarks.
	/// </summary>
	public class ActivationAndStoreTests : IDisposable
	{
		public void Dispose()
		{
			PERConstants.sharedObject().brand = PERConstants.Brand.FOTOPHIRE;
			PERConstants.sharedObject().macAppStore = false;
		}

		/// <summary>
		/// Reads the integer under key d of the status plist; after an activation prompt the tests
		/// expect 1, and after an update check they expect 3.
		/// </summary>
		static int ActivationStatus()
		{
			var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			var status = NSDictionary.FromFile(Path.Combine(home, "Library", "Application Support", "syromex", "Photo Eraser", "com.syromex.macos.PhotoEraserM.plist"));
			return ((NSNumber)status.ObjectForKey(new NSString("d"))).Int32Value;
		}

		[Fact]
		public void TheVisibilityWindowsSliderZoomsItsPreviewAndDoneAsksToCloseIt()
		{
			App.Open(App.Picture(Path.Combine(App.NewFolder(), "visible.png")));
			var window = new ImageVisibilityPercentageWindowController().Window;
			var preview = App.Find<PERZoomControlView>(window.ContentView);
			var slider = App.Find<NSSlider>(window.ContentView);
			Assert.Equal(preview.ZoomScale, slider.FloatValue);

			slider.DoubleValue = 2.5;
			// PerformClick sends the slider's action, so the new value reaches the preview as its
			// zoom scale.
			slider.PerformClick(null);
			Assert.Equal(2.5f, preview.ZoomScale);

			var closes = 0;
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(ImageVisibilityPercentageWindow.kCloseImageSliderPanelNotification), n => closes++);
			App.Button(window.ContentView, "Done").PerformClick(null);
			Assert.Equal(1, closes);
		}

		[Fact]
		public void AnUnactivatedSaveAsksForActivationThenSavesTheWatermarkedImageWithoutReloadingIt()
		{
			var folder = App.NewFolder();
			var photo = App.Picture(Path.Combine(folder, "photo.png"));
			App.Open(photo);
			// The brand is switched only after the picture is open, so the save below takes the
			// unactivated path.
			PERConstants.sharedObject().brand = PERConstants.Brand.PHOTOERASER;
			Assert.False(ActivationHelper.sharedObject().isActivated);

			// Answer feeds copy.png to the save prompt and returns what was printed, which must
			// include the launcher request.
			var printed = App.Answer("copy.png\n", () => App.Menu("Save"));
			Assert.Contains("Launch: ", printed);
			Assert.Contains("photo_Fotophire.png", printed);
			Assert.Equal(1, ActivationStatus());
			var watermarked = ActivationHelper.sharedObject().watermarkImageWithImage(App.Canvas.Image);
			// The saved file must match the watermarked canvas image pixel for pixel, while the
			// canvas keeps the original path, showing the image was not reloaded.
			Assert.Equal(App.Pixels(watermarked), App.Pixels(Path.Combine(folder, "copy.png")));
			Assert.Equal(photo, App.Canvas.FilePath.Path);
		}

		[Fact]
		public void ActivateAndCheckForUpdatesWriteTheStatusAndAskForTheLauncherWhichIsReadOnBecomingActive()
		{
			App.Home();
			PERConstants.sharedObject().brand = PERConstants.Brand.PHOTOERASER;

			// Each round runs Activate and then one update command, first from the menu and then
			// from the popup, and checks that the status goes to 1 and then to 3.
			foreach (Action checkForUpdates in new Action[] { () => App.Menu("Check for Updates..."), () => App.Popup("Check for Updates") }) {
				Assert.Contains("Launch: ", App.Answer("", () => App.Menu("Activate")));
				Assert.Equal(1, ActivationStatus());
				Assert.Contains("Launch: ", App.Answer("", checkForUpdates));
				Assert.Equal(3, ActivationStatus());
			}

			// Activate is hidden first, so the assertion below shows that becoming active again
			// made it visible for an unactivated app.
			App.MenuItem("Activate").Hidden = true;
			NSApplication.SharedApplication.Deactivate();
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
			Assert.False(ActivationHelper.sharedObject().isActivated);
			Assert.False(App.MenuItem("Activate").Hidden);
		}

		[Fact]
		public void TheStoreBuildKeepsBookmarksForOpenedFoldersAndOpensOtherFilesWithoutTheBrowser()
		{
			PERConstants.sharedObject().macAppStore = true;
			var folder = App.NewFolder();
			var inside = App.Picture(Path.Combine(folder, "inside.png"), 40, 30);
			var outside = App.Picture(Path.Combine(App.NewFolder(), "outside.png"), 40, 30);
			var siblings = new[] { folder + " 2", folder + " 3" };
			var siblingImages = siblings.Select(sibling => App.Picture(Path.Combine(Directory.CreateDirectory(sibling).FullName, "sibling.png"), 40, 30)).ToArray();
			App.Home();

			// Both sibling paths begin with the folder's path, so the checks below show that each
			// opened folder's bookmark covers its own files.
			App.Answer(siblings[0] + "\n", () => App.Menu("Open..."));
			App.Answer(folder + "\n", () => App.Menu("Open..."));
			Assert.Equal(inside, App.Canvas.FilePath.Path);
			Assert.True(App.Window._editorViewController.IsBottomPanelVisible);
			App.Open(outside);
			Assert.False(App.Window._editorViewController.IsBottomPanelVisible);
			App.Open(inside);
			Assert.True(App.Window._editorViewController.IsBottomPanelVisible);
			App.Answer(siblings[1] + "\n", () => App.Menu("Open..."));
			foreach (var image in siblingImages) {
				App.Open(image);
				Assert.True(App.Window._editorViewController.IsBottomPanelVisible);
			}

			var browser = new FileBrowserViewController().View;
			Assert.True(new[] { "Back", "Forward", "Up" }.All(title => App.Button(browser, title).Hidden));
			var openButton = App.Button(App.Window._editorViewController.fileBrowserControler.View, "Open Folder");
			// Choosing a file instead of a folder with Open Folder must print that it can't be
			// chosen.
			Assert.Contains("can't be chosen", App.Answer(inside + "\n", () => openButton.PerformClick(null)));

			Assert.True(new BookmarkManager().shouldOpenBottomPanelWithFilePath(inside));
			// Deleting the folder must drop its bookmark and remove its path from the
			// folderBrowsePaths default.
			Directory.Delete(folder, true);
			Assert.False(new BookmarkManager().shouldOpenBottomPanelWithFilePath(inside));
			Assert.DoesNotContain(NSUserDefaults.StandardUserDefaults.ArrayForKey("folderBrowsePaths"), path => path.ToString() == folder);
		}
	}
}
