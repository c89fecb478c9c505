/*
 * Lists the image files of one folder and keeps the file selection in step with the main window.
 * setSelectedFile reads the folder, then on the main thread builds new FileBrowserModel items,
 * marks one selected, pushes them into the view's array controller and scrolls to it. Back,
 * forward and up buttons move through two history lists, where the last back entry is the folder
 * on show. Favourites are kept in PERSettings and mirrored as menu items. Selection changes arrive
 * through key-value observation and ask the main window to open the chosen file, restoring the
 * flags if it refuses.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PhotoEraser.Mac
{
	[Register ("FileBrowserViewController")]
	public partial class FileBrowserViewController : NSViewController
	{
		#region - Variable
		/// <summary>
		/// Posting a notification with this name to the default center makes every instance reload
		/// its current folder.
		/// </summary>
		public static NSString Refresh = new NSString("FileBrowserViewControllerRefresh");
		private string _folderPath;
		private NSMutableArray _fileArray = new NSMutableArray();
		private List<string> navigationBackList = new List<string>();
		private List<string> navigationForwardList = new List<string>();
		/// <summary>
		/// Static, so shared by all instances: setLastSelectedImagePath sets _lastFilePath, the
		/// last fallback when setSelectedFile picks an item; _lastSelectedFilePath holds the file
		/// most recently marked selected and is what ObserveValue restores.
		/// </summary>
		private static string _lastFilePath = NSString.Empty;
		private static string _lastSelectedFilePath = NSString.Empty;
		#endregion

		#region - Constructors
		// Called when created from unmanaged code
		public FileBrowserViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FileBrowserViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public FileBrowserViewController () : base ("FileBrowserView", NSBundle.MainBundle)
		{
			Initialize ();
		}
		
		// Shared initialization code
		void Initialize ()
		{
			NSNotificationCenter.DefaultCenter.AddObserver (FileBrowserViewController.Refresh, (n) =>
			{
				RefreshFilesList ();
			});
		}
		#endregion
		#region - Public overriden Methods

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// App Store builds hide the history and up buttons and pull the path field left; other
			// builds let the user type a path, handled by pathEntered.
			if (PERConstants.sharedObject ().macAppStore) {
				fileBackButton.Hidden = true;
				fileForwardButton.Hidden = true;
				fileUpButton.Hidden = true;
				pathLeadingConstraint.Constant = 8f;
			} else {
				pathLabel.Editable = true;
			}

			pathLabel.FocusRingType = NSFocusRingType.None;
		
			fileOpenButton.Activated += fileOpenPressed;
			fileOpenButton .ShowsBorderOnlyWhileMouseInside = true;


			fileBackButton.Activated += fileBackPressed;
			fileBackButton .ShowsBorderOnlyWhileMouseInside = true;


			fileForwardButton.Activated += fileForwardPressed;
			fileForwardButton .ShowsBorderOnlyWhileMouseInside = true;


			fileUpButton.Activated += fileUpPressed;
			fileUpButton.ShowsBorderOnlyWhileMouseInside = true;


			folderRefreshButton.Activated += fileRefreshPressed;
			folderRefreshButton.ShowsBorderOnlyWhileMouseInside = true;

			addToFavButton.Activated += addToFavoriteButtonPressed;
			addToFavButton.ShowsBorderOnlyWhileMouseInside = true;


			favoriteListButton.SetTitle ("");
			initializeFavoriteListMenu ();
			fileBackButton.Enabled = false;
			fileForwardButton.Enabled = false;
			// Each selection change in the collection reaches ObserveValue through this
			// observation.
			View.fileArrayController.AddObserver (this, new NSString ("selectionIndexes"), NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Old, IntPtr.Zero);
		}

		#endregion
		#region - Properties
		[Export ("fileArray")]

		public NSArray fileArray {
			get{ return _fileArray; }
		}

		/// <summary>
		/// Every assignment appends to the back history, so setting the same folder twice leaves
		/// two entries.
		/// </summary>
		public string FolderPath {
			get{ return _folderPath; } 
			set {
				_folderPath = value;
				navigationBackList.Add (_folderPath);
			}
		}

		public new FileBrowserView View{ get { return (FileBrowserView)base.View;}}
		#endregion
		#region - Method

		[Export ("addObject:")]
		public void addObject (FileBrowserModel fileObject)
		{
			// The will/did change pair makes bindings on "fileArray" reread the array.
			WillChangeValue ("fileArray");
			_fileArray.Add (fileObject);
			DidChangeValue ("fileArray");
		}

		[Export ("RemoveAllObjects")]
		public void removeAllObjects ()
		{
			WillChangeValue ("fileArray");
			_fileArray.RemoveAllObjects ();
			DidChangeValue ("fileArray");
		}

		public void RefreshFilesList(){
			if (_folderPath != null) {
				showFilesForPath (_folderPath);
			}
		}

		void initializeFavoriteListMenu ()
		{
			var favoriteArray = PERSettings.SharedInstance.FavoriteFilePathsArray;
			for (nuint index = 0; index < favoriteArray.Count; index += 1) {
				var path = favoriteArray.GetItem<NSString> (index);
				addPathToFavoriteList (path.ToString ());
			}
		}

		void addPathToFavoriteList (string filePath)
		{
			// The item's title is the path; the remove branch of addToFavoriteButtonPressed finds
			// items by that title.
			var menuItem = new NSMenuItem (filePath);
			menuItem.Activated += (object menuSender, EventArgs menuArgs) => {
				var clickedItem = (NSMenuItem)menuSender;
				showFilesForPath (clickedItem.Title);
			};
			favoriteListButton.Menu.AddItem (menuItem);
		}

		void updateButtons (string folderPath)
		{
			// One back entry means only the folder on show is in history. The root path "/" has no
			// parent.
			if (navigationBackList.Count == 1) {
				fileBackButton.Enabled = false;
			} else {
				fileBackButton.Enabled = true;
			}

			if (navigationForwardList.Count == 0) {
				fileForwardButton.Enabled = false;
			} else {
				fileForwardButton.Enabled = true;
			}

			if (folderPath == @"/") {
				fileUpButton.Enabled = false;
			} else {
				fileUpButton.Enabled = true;
			}
		}
		#endregion
		#region - Events

		void addToFavoriteButtonPressed (object sender, EventArgs e)
		{
			if (addToFavButton.State == NSCellStateValue.On) {
				addPathToFavoriteList (pathLabel.StringValue);
				PERSettings.SharedInstance.addFavoritePath (pathLabel.StringValue);
			} else {
				var menuItem = favoriteListButton.Menu.ItemWithTitle (pathLabel.StringValue);
				favoriteListButton.Menu.RemoveItem (menuItem);
				PERSettings.SharedInstance.removeFavoritePath (pathLabel.StringValue);
			}
		}


		void fileRefreshPressed (object sender, EventArgs e)
		{
			showFilesForPath (pathLabel.StringValue);
		}

		void fileBackPressed (object sender, EventArgs e)
		{
			// With back [A, B, C], C moves to forward and B is shown; showFilesForPath adds no
			// history, so the lists stay as set here.
			var filePath = navigationBackList.Last ();
			navigationBackList.RemoveAt (navigationBackList.Count - 1);
			navigationForwardList.Add (filePath);
			updateButtons (navigationBackList.Last ());
			showFilesForPath (navigationBackList.Last ());
		}

		void fileForwardPressed (object sender, EventArgs e)
		{
			// Moves the newest forward entry onto the back list and shows it, the reverse of
			// fileBackPressed.
			var filePath = navigationForwardList.Last ();
			navigationForwardList.RemoveAt (navigationForwardList.Count - 1);
			navigationBackList.Add (filePath);
			updateButtons (filePath);
			showFilesForPath (filePath);
		}

		void fileUpPressed (object sender, EventArgs e)
		{
			// Blank and root paths are skipped because they have no parent to move to.
			if (pathLabel.StringValue.Trim () != "" && pathLabel.StringValue != "/") {
				DirectoryInfo parentInfo = Directory.GetParent (pathLabel.StringValue);
				navigationBackList.Add (parentInfo.FullName);
				updateButtons (parentInfo.FullName);
				showFilesForPath (parentInfo.FullName);
			}
		}

		partial void pathEntered (NSObject sender)
		{
			// A typed path that is not an existing directory is replaced by the folder on show.
			if (Directory.Exists (pathLabel.StringValue)) {
				showFilesForPath (pathLabel.StringValue);
			} else if (_folderPath != null) {
				pathLabel.StringValue = _folderPath;
			}
		}

		public void fileOpenPressed (object sender, EventArgs e)
		{
			if (PERConstants.sharedObject ().macAppStore) {
				((MainWindow)View.Window).openFile (false);
			} else {
				((MainWindow)View.Window).openFile (true);	
			}
		}

		public void showFilesForPath (string folderPath)
		{
			// No file is given, so no history entry is made.
			setSelectedFile (folderPath);
		}

		/// <summary>
		/// The folder is recorded in history only when a file path is also given; a plain folder
		/// view becomes the current folder without a history entry.
		/// </summary>
		public void setSelectedFile (string folderPath, string filePath = null)
		{
			try {
				if (filePath != null)
					FolderPath = folderPath;
				// Matching is case-sensitive, so only all-lower or all-upper extensions pass;
				// "a.Jpg" does not.
				var ext = new List<string>();
				ext.Add(".jpg");
				ext.Add(".JPG");
				ext.Add(".gif");
				ext.Add(".GIF");
				ext.Add(".png");
				ext.Add(".PNG");
				ext.Add(".jpeg");
				ext.Add(".JPEG");
				ext.Add(".tiff");
				ext.Add(".TIFF");
				ext.Add(".tif");
				ext.Add(".TIF");
				ext.Add(".ico");
				ext.Add(".ICO");
				ext.Add(".bmp");
				ext.Add(".BMP");


				// Directory.GetFiles throws for a missing or unreadable folder; the catch then
				// hides the editor's bottom panel instead of listing files.
				var fileList = Directory.GetFiles (folderPath, "*.*", SearchOption.TopDirectoryOnly).Where (s => ext.Any (e => s.EndsWith (e)));
				InvokeOnMainThread (() => {
					// A new array replaces the old one, so the fileArray property returns this
					// list afterwards.
					_fileArray = new NSMutableArray ();
					int index = 0;
					foreach (var file in fileList) {
						// Names starting with a dot are skipped and do not advance index, so index
						// counts positions in the new list.
						if (Path.GetFileName (file) [0] != '.') {
							var fileModal = new FileBrowserModel (file);							
							// Selection order: the given file; else, with no file given and one
							// item selected, the item at the controller's current index; else any
							// file whose path is contained in _lastFilePath.
							if (filePath != null && filePath.Equals (file)) {
							  	fileModal.selected = true;
								_lastSelectedFilePath = fileModal.filePath;				
							}else if(filePath == null && View.fileArrayController.SelectedObjects.Length == 1 && index == (int)View.fileArrayController.SelectionIndex){
								fileModal.selected = true;
								_lastSelectedFilePath = fileModal.filePath;
							}else if(!_lastFilePath.Equals(NSString.Empty) && _lastFilePath.Contains(file)){
								fileModal.selected = true;
								_lastSelectedFilePath = fileModal.filePath;
							}
							index++;
							_fileArray.Add (fileModal);
						}
					}
					_folderPath = folderPath;
					pathLabel.StringValue = folderPath;
					addToFavButton.State = PERSettings.SharedInstance.isFavorite(folderPath) ? NSCellStateValue.On : NSCellStateValue.Off;
					WillChangeValue ("fileArray");
					View.fileArrayController.Content = _fileArray;
					View.fileCollectionView.NeedsDisplay = true;
					DidChangeValue ("fileArray");
					// With a null filePath no path equals it, so this clears every selected flag
					// and returns 0.
					var selectedIndex = View.selectedIndexFromPath((filePath));
					// The scroll runs once, 0.1 seconds later, not in this pass.
					NSTimer.CreateScheduledTimer (TimeSpan.FromSeconds (0.1), (a) => {
						View.scrollToItemAtIndex (selectedIndex);
					});
				});
			} catch {
				InvokeOnMainThread (()=>{
					((MainWindow)View.Window)._editorViewController.IsBottomPanelVisible = false;
				});
			}
		}

		public void setLastSelectedImagePath ()
		{
			// Stores the first selected item's path so a later setSelectedFile can reselect it.
			for (nuint i = 0; i < _fileArray.Count; i++) {
				if (_fileArray.GetItem<FileBrowserModel> (i).selected) {
					_lastFilePath = _fileArray.GetItem<FileBrowserModel> (i).filePath;
					break;
				}
			}
		}

		#endregion 
		#region - Override Methods
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			FileBrowserModel selectedFile = null;
			// The work is deferred, and the selection count is checked again on the main thread,
			// because it can change before the block runs.
			this.Invoke (() => {
				if (View.fileArrayController.SelectedObjects.Length == 1) {
					selectedFile = (FileBrowserModel)View.fileArrayController.SelectedObjects.ElementAt (0);
					InvokeOnMainThread (() => {
						if (View.fileArrayController.SelectedObjects.Length == 1) {
							// True marks only the chosen file selected; false, with a known last
							// file, calls RemoveSelectedObjects on the controller and moves the
							// flag back to _lastSelectedFilePath.
							if (((MainWindow)View.Window).SetSelectedImage (new NSUrl (selectedFile.filePath))) {
								for (nuint i = 0; i < _fileArray.Count; i++) {
									_fileArray.GetItem<FileBrowserModel> (i).selected = false;
									if (_fileArray.GetItem<FileBrowserModel> (i).filePath.Equals (selectedFile.filePath)) {
										_fileArray.GetItem<FileBrowserModel> (i).selected = true;
									}
								}
								selectedFile.selected = true;
							} else {
								if (_lastSelectedFilePath != NSString.Empty) {
									View.fileArrayController.RemoveSelectedObjects (View.fileArrayController.SelectedObjects);

									for (nuint i = 0; i < _fileArray.Count; i++) {
										_fileArray.GetItem<FileBrowserModel> (i).selected = false;
										if (_fileArray.GetItem<FileBrowserModel> (i).filePath.Equals (_lastSelectedFilePath)) {
											_fileArray.GetItem<FileBrowserModel> (i).selected = true;
										}
									}
								}
							}
						}
					});
				}
			},0.0);
						
		}
		#endregion
	}
}
