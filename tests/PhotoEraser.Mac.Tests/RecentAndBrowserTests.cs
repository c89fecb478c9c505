/*
 * Checks the home screen's recent-files list and the editor's folder browser through the app's
 * shared controllers and the App helpers. Opening images fills the recent list, newest first, up
 * to a cap. The tests then read it back from the controller, the collection view, the open-recent
 * submenu, the saved preferences and the thumbnail store. The browser tests set the path field,
 * press its buttons and send key events. They check which images the browser shows, which one
 * opens, and how the folder history moves.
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
	/// <summary>The home screen's recent files and the editor's folder browser.</summary>
	public class RecentAndBrowserTests
	{
		static NSCollectionView RecentList => PERRecentFileBrowserController.sharedObject().View.recentFilesCollectionView;
		/// <summary>
		/// The recent list as the controller holds it, newest first, as plain path strings.
		/// </summary>
		static string[] RecentPaths => PERRecentFileBrowserController.sharedObject().RecentFilePathsArray.Select(p => p.ToString()).ToArray();
		static FileBrowserViewController Browser => App.Window._editorViewController.fileBrowserControler;
		/// <summary>
		/// The image models the browser shows, in the order it shows them.
		/// </summary>
		static FileBrowserModel[] Shown => ((NSArray)Browser.View.fileArrayController.Content).Cast<FileBrowserModel>().ToArray();

		static RecentFileBrowserItemView RecentItem(int index) => App.Find<RecentFileBrowserItemView>(RecentList.ItemAtIndex(index).View);

		[Fact]
		public void OpenedImagesListFirstWithThumbnailNameAndInfoAndStayAfterARestart()
		{
			var folder = App.NewFolder();
			var first = App.Picture(Path.Combine(folder, "first.png"));
			var second = App.Picture(Path.Combine(folder, "second.png"), 320, 240);
			App.Open(first);
			App.Open(second);
			App.Home();

			var item = RecentItem(0);
			Assert.Equal("second.png", item.FileName);
			// A 320x240 image is expected to get a 300x225 thumbnail, which keeps the 4:3 shape.
			Assert.Equal(new CGSize(300, 225), item.Icon.Size);
			foreach (var info in new[] { "Folder: " + second, "Format: PNG image", "Dimensions: 320 x 240 px", "File Size: " })
				Assert.Contains(info, item.FileInfo.Value);
			Assert.Equal("first.png", RecentItem(1).FileName);

			// The info box's height is the one constraint in the item with no first item; the Info
			// button must grow it and then restore it.
			var infoHeight = App.Views(item).SelectMany(v => v.Constraints).Single(c => c.FirstItem == null);
			var collapsed = infoHeight.Constant;
			App.Button(item, "Info").PerformClick(null);
			Assert.True(infoHeight.Constant > collapsed);
			App.Button(item, "Info").PerformClick(null);
			Assert.Equal(collapsed, infoHeight.Constant);

			// The open-recent submenu lists the same paths in the same order, so its item 1 is
			// first.png.
			var submenu = App.MenuItem("Open Recent File", ((NSPopUpButton)App.Window.Toolbar.Items[0].View).Menu).Submenu;
			Assert.Equal(RecentPaths, submenu.Items.Select(i => i.Title));
			submenu.PerformActionForItem(1);
			Assert.Equal(first, App.Canvas.FilePath.Path);

			var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			var saved = NSDictionary.FromFile(Path.Combine(home, "Library", "Preferences", "com.example.PhotoEraser.plist"));
			// The recent list must also be written to the user's saved preferences under
			// RecentFilePathsArray, and second.png must have a thumbnail file on disk.
			Assert.Equal(RecentPaths, ((NSArray)saved.ObjectForKey(new NSString("RecentFilePathsArray"))).Select(p => p.ToString()));
			var thumbs = new PreviewHelper().recentDict;
			Assert.True(File.Exists(((NSDictionary)thumbs.ObjectForKey(new NSString(second))).ObjectForKey(new NSString("thumbPath")).ToString()));
		}

		[Fact]
		public void ChoosingARecentFileOpensIt()
		{
			var folder = App.NewFolder();
			var chosen = App.Picture(Path.Combine(folder, "chosen.png"));
			App.Open(chosen);
			App.Open(App.Picture(Path.Combine(folder, "later.png")));
			App.Home();

			// Choosing index 1 opens the file after a short run of the loop, and the opened file
			// moves to the front of the list.
			RecentList.SelectionIndexes = NSIndexSet.FromIndex(1);
			App.Run(0.2);
			Assert.Equal(chosen, App.Canvas.FilePath.Path);
			Assert.Equal(chosen, RecentPaths[0]);
		}

		[Fact]
		public void TheListKeepsTheNewestUpToItsCapMovesARepeatToTheFrontAndDropsWhatCantBeRead()
		{
			var folder = App.NewFolder();
			var cap = PERConstants.sharedObject().RECENT_FILES_THRESHOLD_COUNT;
			// Opens one more image than the cap, so the oldest, image0, must fall off and the rest
			// list newest first.
			var images = Enumerable.Range(0, cap + 1).Select(i => App.Picture(Path.Combine(folder, $"image{i}.png"), 40, 30)).ToArray();
			foreach (var image in images)
				App.Open(image);
			Assert.Equal(images.Reverse().Take(cap), RecentPaths);

			// Reopening images[3] moves it to the front without growing the list.
			App.Open(images[3]);
			Assert.Equal(images[3], RecentPaths[0]);
			Assert.Equal(cap, RecentPaths.Length);

			// After images[5] is deleted, the next open must drop it, leaving cap - 1 entries and
			// as many items in the collection view.
			File.Delete(images[5]);
			App.Open(images[6]);
			Assert.DoesNotContain(images[5], RecentPaths);
			Assert.Equal(cap - 1, RecentList.Subviews.Length);

			App.Home();
			File.Delete(images[7]);
			// Choosing a deleted file from home prints an alert containing "could not be opened";
			// answering Ok must remove it from the list and from the items shown.
			var printed = App.Answer("Ok\n", () => {
				RecentList.SelectionIndexes = NSIndexSet.FromIndex(Array.IndexOf(RecentPaths, images[7]));
				App.Run(0.2);
			});
			Assert.Contains("could not be opened", printed);
			Assert.DoesNotContain(images[7], RecentPaths);
			Assert.DoesNotContain("image7.png", Enumerable.Range(0, RecentList.Subviews.Length).Select(i => RecentItem(i).FileName));

			var spaced = App.Picture(Path.Combine(folder, "a café.png"), 40, 30);
			App.Open(spaced);
			// The delete notification carries a percent-escaped file URL, and the path with a
			// space and an accent must still be found and removed.
			NSNotificationCenter.DefaultCenter.PostNotificationName(RecentFileBrowserModel.kDeleteFromRecentFilesArrayNotification, new NSString("file://" + spaced).CreateStringByAddingPercentEscapes(NSStringEncoding.UTF8));
			Assert.DoesNotContain(spaced, RecentPaths);
		}

		[Fact]
		public void TheBrowserShowsTheFoldersImagesAndOpensTheOneChosen()
		{
			var folder = App.NewFolder();
			var a = App.Picture(Path.Combine(folder, "a.png"), 40, 30);
			var b = App.Picture(Path.Combine(folder, "b.jpg"), 40, 30);
			App.Picture(Path.Combine(folder, "c.TIF"), 40, 30);
			App.Picture(Path.Combine(folder, ".hidden.png"), 40, 30);
			App.Picture(Path.Combine(folder, "mixed.Png"), 40, 30);
			File.WriteAllText(Path.Combine(folder, "notes.txt"), "not an image");
			App.Open(a);

			// Only a.png, b.jpg and c.TIF are expected to show: the hidden file, mixed.Png and the
			// text file are left out. The open image is marked selected, and there is one item
			// view per model.
			Assert.Equal(new[] { "a.png", "b.jpg", "c.TIF" }, Shown.Select(m => m.fileName).OrderBy(n => n));
			Assert.True(Shown.Single(m => m.fileName == "a.png").selected);
			Assert.Equal(Shown.Length, Browser.View.fileCollectionView.Subviews.Length);

			// Selecting b.jpg's item opens it after a short run of the loop and moves the selected
			// mark to it.
			Browser.View.fileCollectionView.SelectionIndexes = NSIndexSet.FromIndex(Array.FindIndex(Shown, m => m.fileName == "b.jpg"));
			App.Run(0.2);
			Assert.Equal(b, App.Canvas.FilePath.Path);
			Assert.True(Shown.Single(m => m.fileName == "b.jpg").selected);
		}

		static void Key(ushort code)
		{
			// The collection view is made first responder before the browser view gets the key
			// event.
			App.Window.MakeFirstResponder(Browser.View.fileCollectionView);
			Browser.View.PerformKeyEquivalent(NSEvent.KeyEvent(NSEventType.KeyDown, CGPoint.Empty, 0, 0, 0, null, "", "", false, code));
		}

		[Fact]
		public void ArrowKeysStepThroughTheFolderWrappingAtTheEnds()
		{
			var folder = App.NewFolder();
			foreach (var name in new[] { "a.png", "b.png", "c.png" })
				App.Picture(Path.Combine(folder, name), 40, 30);
			App.Open(Path.Combine(folder, "a.png"));
			// The browser's order, not the names, decides the steps, so order[0] is opened before
			// stepping.
			var order = Shown.Select(m => NSUrl.FromString(m.filePath).Path).ToArray();
			App.Open(order[0]);

			// Key 0x7C moves to the next image and 0x7B to the previous one. Two steps back from
			// order[1] wrap past the start to order[2], and one step on from there wraps to
			// order[0].
			Key(0x7C);
			Assert.Equal(order[1], App.Canvas.FilePath.Path);
			Key(0x7B);
			Key(0x7B);
			Assert.Equal(order[2], App.Canvas.FilePath.Path);
			Key(0x7C);
			Assert.Equal(order[0], App.Canvas.FilePath.Path);
		}

		[Fact]
		public void TypedPastedAndFavouriteFoldersShowAndOneThatCantBeReadHidesThePanel()
		{
			var folder = App.NewFolder();
			var other = App.NewFolder();
			App.Picture(Path.Combine(other, "other.png"), 40, 30);
			App.Open(App.Picture(Path.Combine(folder, "here.png"), 40, 30));
			var path = App.Find<PasteTextField>(Browser.View);

			// Pressing the path field shows the typed folder. A folder that does not exist leaves
			// both the field and the list on the last good folder.
			path.StringValue = other;
			path.PerformClick(null);
			Assert.Equal("other.png", Shown.Single().fileName);
			path.StringValue = Path.Combine(other, "missing");
			path.PerformClick(null);
			Assert.Equal(other, path.StringValue);

			NSPasteboard.GeneralPasteboard.SetStringForType(other, NSPasteboard.NSPasteboardTypeString);
			// The pasted folder is expected to show in the path field.
			Assert.True(path.PerformKeyEquivalent(NSEvent.KeyEvent(NSEventType.KeyDown, CGPoint.Empty, NSEventModifierMask.CommandKeyMask, 0, 0, null, "v", "v", false, 9)));
			Assert.Equal(other, path.StringValue);

			// The Favourite button adds the shown folder to the settings and to the favourites
			// pop-up. Its state follows whether the shown folder is a favourite, and a second
			// click removes it again.
			var favourite = App.Button(Browser.View, "Favourite");
			favourite.PerformClick(null);
			Assert.True(PERSettings.SharedInstance.isFavorite(other));
			var favourites = App.Find<NSPopUpButton>(Browser.View).Menu;
			path.StringValue = folder;
			path.PerformClick(null);
			Assert.Equal(NSCellStateValue.Off, favourite.State);
			favourites.PerformActionForItem(Array.FindIndex(favourites.Items, i => i.Title == other));
			Assert.Equal("other.png", Shown.Single().fileName);
			Assert.Equal(NSCellStateValue.On, favourite.State);
			favourite.PerformClick(null);
			Assert.False(PERSettings.SharedInstance.isFavorite(other));
			Assert.DoesNotContain(favourites.Items, i => i.Title == other);
			// Saving into another folder moves the browser there and lists the new file.
			App.Answer(Path.Combine(other, "saved.png") + "\n", () => App.Menu("Save"));
			Assert.Equal(other, path.StringValue);
			Assert.Contains("saved.png", Shown.Select(m => m.fileName));

			var gone = App.NewFolder();
			path.StringValue = gone;
			path.PerformClick(null);
			// When a shown folder has been deleted, Refresh hides the bottom panel.
			Directory.Delete(gone);
			App.Button(Browser.View, "Refresh").PerformClick(null);
			Assert.False(App.Window._editorViewController.IsBottomPanelVisible);
		}

		[Fact]
		public void BackAndForwardRetraceTheHistoryWithAFolderInItTwiceAndAreOnOnlyWhereThereIsSomewhereToGoAndUpIsOffAtTheRoot()
		{
			var folder = App.NewFolder();
			var inner = Path.Combine(folder, "inner");
			Directory.CreateDirectory(inner);
			var deep = App.Picture(Path.Combine(inner, "deep.png"), 40, 30);
			App.Open(App.Picture(Path.Combine(folder, "top.png"), 40, 30));
			App.Open(deep);
			var path = App.Find<PasteTextField>(Browser.View);
			NSButton back = App.Button(Browser.View, "Back"), forward = App.Button(Browser.View, "Forward"), up = App.Button(Browser.View, "Up");

			// Opening top.png and then deep.png puts folder and then inner in the history, and Up
			// adds folder again. Back and Forward then move between these entries and turn on only
			// where there is a step to take.
			up.PerformClick(null);
			Assert.Equal(folder, path.StringValue);
			Assert.True(back.Enabled);
			Assert.False(forward.Enabled);
			back.PerformClick(null);
			Assert.Equal(inner, path.StringValue);
			Assert.True(forward.Enabled);
			forward.PerformClick(null);
			Assert.Equal(folder, path.StringValue);
			Assert.False(forward.Enabled);

			// Reopening deep.png adds inner again, so the history reads folder, inner, folder,
			// inner. Three steps back then walk folder, inner, folder, and three steps forward
			// walk inner, folder, inner.
			App.Open(deep);
			foreach (var shown in new[] { folder, inner, folder }) {
				back.PerformClick(null);
				Assert.Equal(shown, path.StringValue);
			}
			foreach (var shown in new[] { inner, folder, inner }) {
				forward.PerformClick(null);
				Assert.Equal(shown, path.StringValue);
			}
			Assert.False(forward.Enabled);

			// Up is pressed until the field reads "/", where it must turn off.
			while (path.StringValue != "/")
				up.PerformClick(null);
			Assert.False(up.Enabled);
		}
	}
}
