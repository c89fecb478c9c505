/*
 * Manages the recent-files list: one shared controller loads the ordered paths from PERSettings,
 * turns each into a thumbnail model for the browser view, and saves the list whenever entries are
 * added or dropped. UpdateRecentFilesPaths moves a newly opened file to the front, and
 * showAllRecentFiles rebuilds the display and prunes paths with no stored thumbnail. Selecting a
 * single item opens its original file in the main window, or offers to remove it when it cannot be
 * read. Removal can also arrive as a notification carrying a file URL, after which the main
 * window's Open Recent submenu is rebuilt.
 */
using System;

using AppKit;
using Foundation;

using System.Linq;
using System.IO;

using PhotoEditor.Shared;


namespace PhotoEraser.Mac
{
	[Register ("PERRecentFileBrowserController")]
	public class PERRecentFileBrowserController : NSViewController 
	{
		static PERRecentFileBrowserController singleInstance;

		/// <summary>
		/// Creates the controller on first use and fills it from settings at once; the constructors
		/// are private, so managed code gets the instance only here.
		/// </summary>
		public static PERRecentFileBrowserController sharedObject() {
			if (singleInstance == null) {
				singleInstance = new PERRecentFileBrowserController ();
				singleInstance.UpdateRecentFilesPaths ();
			} 

			return singleInstance;
		}

		/// <summary>
		/// Paths as NSString, most recent first; the update and delete methods change it in place.
		/// </summary>
		NSMutableArray _recentFilePathsArray = new NSMutableArray();

		#region Designated Initializers

		PERRecentFileBrowserController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		PERRecentFileBrowserController (NSCoder coder) : base (coder)
		{

			Initialize ();
		}

		/// <summary>
		/// Loads the view from the nib named PERRecentFileBrowser in the main bundle.
		/// </summary>
		PERRecentFileBrowserController () : base("PERRecentFileBrowser", NSBundle.MainBundle)
		{

			Initialize ();
		}

		void Initialize ()
		{

		}

		#endregion

		#region Override methods

		public override void AwakeFromNib()
		{
			base.AwakeFromNib ();
			// Selection changes on the array controller are routed to ObserveValue.
			this.View.recentFileArrayController.AddObserver (this, "selectionIndexes", NSKeyValueObservingOptions.Old | NSKeyValueObservingOptions.New, IntPtr.Zero);

			// Deletion requests posted under RecentFileBrowserModel's notification name are
			// handled by deleteRecentFileNotification.
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(RecentFileBrowserModel.kDeleteFromRecentFilesArrayNotification),
			                                               deleteRecentFileNotification);
		}

		#endregion

		/// <summary>
		/// Casts the base view, so the nib's view must be a PERRecentFileBrowser.
		/// </summary>
		public new PERRecentFileBrowser View
		{
			get {
				return (PERRecentFileBrowser)base.View;
			}
		}

		public NSMutableArray RecentFilePathsArray
		{
			get { return _recentFilePathsArray; }

			set { _recentFilePathsArray = value; }
		}

		/// <summary>
		/// Drops the path's thumbnail and every matching entry, saves the list, refreshes the grid
		/// and passes the list to the Open Recent submenu; the cast requires the main window to be
		/// a MainWindow.
		/// </summary>
		void deleteFileFromRecentFilesArray(string filePath) 
		{
			PreviewHelper.sharedInstance ().deleteRecentThumbWithPath (filePath);
			PERSettings settings = PERSettings.SharedInstance;

			for (int  i = 0; i < (int)_recentFilePathsArray.Count; i++) 
			{
				if (((String)_recentFilePathsArray.GetItem<NSString> ((nuint)i)).Equals(filePath)) 
				{
					_recentFilePathsArray.RemoveObject (i);
				}
			}

			settings.SetValueForKey (_recentFilePathsArray, new NSString(settings.RecentFilePathsArrayKey));
			settings.Synchronize ();
			showAllRecentFiles ();

            ((MainWindow)NSApplication.SharedApplication.MainWindow).updateOpenRecentFileSubMenu(_recentFilePathsArray);
		}

		void deleteRecentFileNotification(NSNotification notification) 
		{
			string filePath =  notification.Object.ToString();
			// Turns a file URL string into a plain path, undoing its percent-escapes.
			filePath = Uri.UnescapeDataString (filePath.Replace ("file://", ""));

			deleteFileFromRecentFilesArray (filePath);
		}


		/// <summary>
		/// Builds one model per path from the thumbnail record PreviewHelper keeps for it. Paths
		/// without a record are gathered first and removed in a second pass, so the first loop
		/// never changes the array it is indexing, and settings are written only when something was
		/// removed.
		/// </summary>
		public void showAllRecentFiles() {
			NSFileManager fileManager = new NSFileManager ();
			NSMutableArray recentFileModels = new NSMutableArray ();
			NSMutableArray recentFilesToBeDeleted = new NSMutableArray ();
			for (nuint i =0; i < _recentFilePathsArray.Count; i++) {
				string filePath = _recentFilePathsArray.GetItem<NSString> (i).ToString ();
				NSDictionary dict = PreviewHelper.sharedInstance ().recentThumbDictWithPath (filePath);
				if (dict == null) {
					recentFilesToBeDeleted.Add (new NSString (filePath));
					continue;
				}
				// Models are built from the thumbnail path, not the file path; ObserveValue maps
				// back to the file.
				NSString thumbPath = (NSString)dict.ObjectForKey (new NSString ("thumbPath"));

				recentFileModels.Add (new RecentFileBrowserModel (thumbPath.ToString ()));
			}

			for (nuint i = 0; i < recentFilesToBeDeleted.Count; i++) {
				string filePath = recentFilesToBeDeleted.GetItem<NSString> (i).ToString ();
				PreviewHelper.sharedInstance ().deleteRecentThumbWithPath (filePath);
				_recentFilePathsArray.RemoveObject ((nint)_recentFilePathsArray.IndexOf (new NSString (filePath)));
			}

			if (recentFilesToBeDeleted.Count > 0) {
				PERSettings settings = PERSettings.SharedInstance;
				settings.SetValueForKey (_recentFilePathsArray, new NSString (settings.RecentFilePathsArrayKey));
				settings.Synchronize ();
			}


			// Replacing Content updates the grid through the array controller; a redisplay is then
			// requested.
			View.recentFileArrayController.Content = recentFileModels;


			View.recentFilesCollectionView.NeedsDisplay = true;
		}

		#region Observing

		/// <summary>
		/// Acts only when exactly one item is selected. The work runs after a zero-second delay and
		/// then on the main thread, where the alert and window calls happen.
		/// </summary>
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			if (this.View.recentFileArrayController.SelectedObjects.Length == 1) {
				Invoke (() => {
					
					RecentFileBrowserModel selectedFile = (RecentFileBrowserModel) this.View.recentFileArrayController.SelectedObjects.ElementAt (0);
					
					InvokeOnMainThread (() => {

				        NSUrl url = new NSUrl (selectedFile.filePath);
				        // RelativePath gives the path part of the URL built from the model's
				        // string, which pathWithThumbPath maps to the original file.
				        string filePath = PreviewHelper.sharedInstance ().pathWithThumbPath (url.RelativePath);
			            bool filePathExist = File.Exists (filePath);

			            if (filePathExist) {
			                // A file that exists but cannot be read is treated like a missing one.
			                filePathExist = NSFileManager.DefaultManager.IsReadableFile (filePath);
			            }

			            if (filePathExist) {
                            // The model holds the thumbnail path; filePath is the original image
                            // path looked up from it, and an unknown one never gets here.
                            ((MainWindow) View.Window).SetSelectedImage (new NSUrl(filePath, false));
			            } else {

			                NSAlert alert = new NSAlert () {
			                    AlertStyle = NSAlertStyle.Warning,
			                    MessageText = string.Format (LocalizationExtensions.ForKey ("The file {0} could not be opened."), selectedFile.fileName),
			                    InformativeText = LocalizationExtensions.ForKey ("The file may not exist on disc at available path. Will be removed from recent files list.")
			                };
			                alert.AddButton (LocalizationExtensions.ForKey ("Ok"));

			                var returnModal = alert.RunModal ();
			            
			                // Only the Ok button removes the entry, found by the original path the
			                // thumbnail stands for.
			                if (returnModal == (int)NSAlertButtonReturn.First) {
                                deleteFileFromRecentFilesArray (filePath);
			                }

			            }


					});

				}, 0);
			}
		}

		#endregion

		/// <summary>
		/// Reloads the list from settings and rebuilds the display; without currentPath nothing is
		/// written back. With currentPath it removes any earlier entry and thumbnail for that path,
		/// drops the last entry once the list has reached RECENT_FILES_THRESHOLD_COUNT, puts
		/// currentPath first and saves. Example: with a threshold of 10 and 10 stored paths,
		/// opening a new file removes the last one and inserts the new one, leaving 10.
		/// </summary>
		public void UpdateRecentFilesPaths(string currentPath = null) 
		{

            // Emptying first keeps a reload from duplicating entries.
            _recentFilePathsArray.RemoveAllObjects();

            var settings = PERSettings.SharedInstance;

            NSObject[] recentFilepaths = settings.ArrayForKey(settings.RecentFilePathsArrayKey);
            if (recentFilepaths != null)
            {
                _recentFilePathsArray.AddObjects(recentFilepaths);
            }

            if (currentPath != null)
            {            
                for (int i = 0; i < (int)_recentFilePathsArray.Count; i++)
                {
                    if (((String)_recentFilePathsArray.GetItem<NSString>((nuint)i)).Equals(currentPath))
                    {
                        PreviewHelper.sharedInstance().deleteRecentThumbWithPath(currentPath);
			            _recentFilePathsArray.RemoveObject (i);
			        }
			    }
            
                // Checked after the matching entry is removed, so reopening a listed file does not
                // push out the last entry.
                if (_recentFilePathsArray.Count >= (nuint)PERConstants.sharedObject().RECENT_FILES_THRESHOLD_COUNT) 
                {
                    string oldestPath = _recentFilePathsArray.GetItem<NSString>(_recentFilePathsArray.Count - 1);
                    PreviewHelper.sharedInstance().deleteRecentThumbWithPath(oldestPath);
                    _recentFilePathsArray.RemoveLastObject();	
			    }
        
			    _recentFilePathsArray.Insert (NSObject.FromObject (currentPath), 0);
        
       		    settings.SetValueForKey (_recentFilePathsArray, new NSString(settings.RecentFilePathsArrayKey));
       		    settings.Synchronize ();
   		    }

		    showAllRecentFiles ();
		}
	}
}
