/*
 * Stores security-scoped bookmarks for files and folders the user opened, but only when
 * PERConstants reports a Mac App Store build; otherwise the constructor, saving and lookup return
 * at once. Two user-defaults keys are kept in step: bookmarkURLs maps a path to its bookmark data,
 * and folderBrowsePaths lists chosen folders. The constructor drops entries whose bookmarks no
 * longer resolve, saveBookmarkWithURL adds new ones while pruning paths a new folder covers, and
 * shouldOpenBottomPanelWithFilePath asks whether a file lies under a stored path.
 * imageURLWithFolderURL picks the first image file in a folder.
 */
using System;
using Foundation;

namespace PhotoEraser.Mac
{
public class BookmarkManager
{
    /// <summary>
    /// Keys are paths as NSString, values are bookmark NSData; it stays empty outside App Store
    /// builds.
    /// </summary>
    private NSMutableDictionary _bookmarkURLs = new NSMutableDictionary();
    /// <summary>
    /// Matched against the lower-cased extension, so entries must stay lower case.
    /// </summary>
    public string[] supportedFileExtensions = new string[] { "png", "jpeg", "jpg", "gif", "tif", "tiff", "ico", "bmp" };

    private static BookmarkManager _sharedInstance;

    //===================================================================================================================

    public BookmarkManager()
    {
        if (!PERConstants.sharedObject().macAppStore)
        {
            return;
        }

        var userDefaults = NSUserDefaults.StandardUserDefaults;
        var dictionary = (NSDictionary)userDefaults.ValueForKey(new NSString("bookmarkURLs"));
        if (dictionary != null)
        {
            _bookmarkURLs = new NSMutableDictionary(dictionary);
        }

        // Keys is an array taken before the loop, so removing entries inside the loop is allowed.
        var keys = _bookmarkURLs.Keys;
        foreach (NSString key in keys)
        {
            // Resolving also starts access to the location; a bookmark that fails either step is
            // treated as dead and pruned from both keys.
            var url = getBookmarkURLWithPath(key);
            if (url == null)
            {
                _bookmarkURLs.Remove(key);
                var paths = userDefaults.ArrayForKey("folderBrowsePaths");
                NSMutableSet folderBrowsePaths = null;
                if (paths == null)
                {
                    userDefaults.SetValueForKey(_bookmarkURLs, new NSString("bookmarkURLs"));
                    userDefaults.Synchronize();
                }
                else
                {
                    // Matches are gathered first and removed in a second pass, since a set may not
                    // change while it is being enumerated.
                    folderBrowsePaths = new NSMutableSet(paths);
                    var removedKeys = new NSMutableSet();
                    foreach (NSString path in folderBrowsePaths)
                    {
                        if (path.Equals(key))
                        {
                            removedKeys.Add(path);
                        }
                    }

                    foreach (NSString path in removedKeys)
                    {
                        folderBrowsePaths.Remove(path);
                    }

                    var newArray = NSArray.FromNSObjects(folderBrowsePaths.ToArray<NSString>());
                    userDefaults.SetValueForKey(newArray, new NSString("folderBrowsePaths"));
                    userDefaults.SetValueForKey(_bookmarkURLs, new NSString("bookmarkURLs"));
                    userDefaults.Synchronize();
                }
            }
        }
    }

    public static BookmarkManager sharedInstance()
    {
        if (_sharedInstance == null)
        {
            _sharedInstance = new BookmarkManager();
        }

        return _sharedInstance;
    }

    //===================================================================================================================

    private NSUrl getBookmarkURLWithPath(NSString path)
    {
        if (!PERConstants.sharedObject().macAppStore)
        {
            return null;
        }

        bool isStale;
        NSError error;
        var returnedUrl = NSUrl.FromBookmarkData(
            (NSData)_bookmarkURLs.ObjectForKey(path),
            NSUrlBookmarkResolutionOptions.WithSecurityScope,
            null, out isStale, out error);
        if (returnedUrl != null)
        {
            // A URL whose security-scoped access cannot start is reported as null, the same as a
            // failed resolve.
            if (!returnedUrl.StartAccessingSecurityScopedResource())
            {
                returnedUrl = null;
            }
        }

        return returnedUrl;
    }

    /// <summary>
    /// True for the folder itself and the paths inside it, not for a sibling whose name begins
    /// with the folder's name.
    /// </summary>
    static bool isPathInFolder(string path, string folder)
    {
        // Both sides get a trailing slash: /a/bc is not in /a/b because /a/bc/ does not begin with
        // /a/b/, while /a/b itself is.
        return new NSString(path + "/").HasPrefix(new NSString(folder + "/"));
    }

    public void saveBookmarkWithURL(NSUrl fileURL)
    {
        if (!PERConstants.sharedObject().macAppStore)
        {
            return;
        }

        bool isDirectory = false;
        // isDirectory decides below whether the URL joins folderBrowsePaths or only gets a
        // bookmark.
        var isExisting = NSFileManager.DefaultManager.FileExists(fileURL.Path, ref isDirectory);
        bool hasCoveringKey = false;
        var filePath = new NSString(fileURL.Path);
        var userDefaults = NSUserDefaults.StandardUserDefaults;
        var folderBrowsePaths = userDefaults.ArrayForKey("folderBrowsePaths");
        if (folderBrowsePaths != null)
        {
            foreach (NSString _path in folderBrowsePaths)
            {
                // A path equal to or inside a stored folder needs no bookmark of its own, and
                // nothing is saved for it.
                if (isPathInFolder(filePath, _path))
                {
                    hasCoveringKey = true;
                    break;
                }
            }
        }

        if (isExisting && !hasCoveringKey)
        {
            var removedKeys = new NSMutableSet();
            // A new folder replaces stored folders it contains: saving /a while /a/b is listed
            // leaves only /a.
            if (isDirectory)
            {
                NSMutableSet _folderBrowsePaths = null;
                if (folderBrowsePaths == null)
                {
                    _folderBrowsePaths = new NSMutableSet();
                }
                else
                {
                    _folderBrowsePaths = new NSMutableSet(folderBrowsePaths);
                }

                foreach (NSString path in _folderBrowsePaths)
                {
                    if (isPathInFolder(path, filePath))
                    {
                        removedKeys.Add(path);
                    }
                }

                foreach (NSString path in removedKeys)
                {
                    _folderBrowsePaths.Remove(path);
                }

                _folderBrowsePaths.Add(new NSString(fileURL.Path));
                var _newFolderBrowsePaths = NSArray.FromNSObjects(_folderBrowsePaths.ToArray<NSString>());
                // The folder list is written here, before the bookmark is created, so it is
                // updated even if bookmark creation then fails.
                userDefaults.SetValueForKey(_newFolderBrowsePaths, new NSString("folderBrowsePaths"));
                userDefaults.Synchronize();

                // bookmarkURLs need to be updated as well
                var bookmarkKeys = _bookmarkURLs.Keys;
                foreach (NSString key in bookmarkKeys)
                {
                    // Bookmarks for paths inside the new folder are dropped too; removedKeys
                    // already holds the replaced folders, so their bookmarks go as well.
                    if (isPathInFolder(key, filePath))
                    {
                        removedKeys.Add(key);
                    }
                }

                foreach (NSString key in removedKeys)
                {
                    _bookmarkURLs.Remove(key);
                }
            }

            NSData bookmarkData = null;
            NSError error = null;
            var options = new String[] { };
            try
            {
                bookmarkData = fileURL.CreateBookmarkData(NSUrlBookmarkCreationOptions.WithSecurityScope, options, null, out error);
            }
            catch (Exception)
            {
            }

            // Only a null error lets the new bookmark and the pruned dictionary be saved.
            if (error == null)
            {
                _bookmarkURLs.SetValueForKey(bookmarkData, new NSString(fileURL.Path));
                userDefaults.SetValueForKey(_bookmarkURLs, new NSString("bookmarkURLs"));
                userDefaults.Synchronize();
            }
        }
    }

    public bool shouldOpenBottomPanelWithFilePath(string filePath)
    {
        if (!PERConstants.sharedObject().macAppStore)
        {
            return true;
        }

        var filePathNSString = new NSString(filePath);
        var keys = _bookmarkURLs.Keys;
        foreach (NSString key in keys)
        {
            // Uses the file's parent folder: /x/p/a.jpg opens the panel when any key is /x/p or an
            // ancestor of it.
            if (isPathInFolder(filePathNSString.DeleteLastPathComponent(), key))
            {
                return true;
            }
        }

        return false;
    }

    public NSUrl imageURLWithFolderURL(NSUrl folderURL)
    {
        var folderPath = new NSString(folderURL.Path);
        NSError error;
        var contents = NSFileManager.DefaultManager.GetDirectoryContent(folderURL.Path, out error);
        if (contents == null)
        {
            // Null when the folder cannot be listed; the final return gives null when no file
            // matches.
            return null;
        }

        // Sorting makes the choice repeatable: the first name in String.Compare order that is a
        // regular file with a supported extension wins.
        Array.Sort(contents, (x, y) => { return String.Compare(x, y); });
        foreach (string file in contents)
        {
            var imagePath = folderPath.AppendPathComponent(new NSString(file));
            bool isDirectory = false;
            if (NSFileManager.DefaultManager.FileExists(imagePath, ref isDirectory) && !isDirectory)
            {
                var extName = imagePath.PathExtension.ToString().ToLower();
                foreach (string pattern in supportedFileExtensions)
                {
                    if (extName.Equals(pattern))
                    {
                        return NSUrl.FromFilename(imagePath);
                    }
                }
            }
        }

        return null;
    }
}
}
