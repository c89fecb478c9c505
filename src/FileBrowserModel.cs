/*
 * Model object for one image file in a file browser, exposed to Cocoa bindings through exported
 * key-value properties. The icon getter builds a thumbnail of at most 300 pixels and corrects it
 * for EXIF orientation with the private flip and rotate helpers. It stores the thumbnail, a
 * dimensions string and a formatted file size in a static cache shared by all instances and keyed
 * by full path. imageToolTip reads icon first so that this cache entry exists, then formats the
 * strings into an attributed tooltip. Failures in the image getters fall back to the workspace
 * icon for the file, and the button action posts a notification for observers to act on.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using ImageIO;
using PhotoEditor.Shared;
using System.IO;

namespace PhotoEraser.Mac
{
    [Register ("FileBrowserModel")]
    public class FileBrowserModel : NSObject
    {
        /// <summary>
        /// Notification name posted by buttonClicked; observers match it by this string.
        /// </summary>
        public static string kDeleteFromRecentFilesArrayNotification = "DeleteFromRecentFilesArrayNotification";
        /// <summary>
        /// The getter returns only the last path component, e.g. "/photos/a.jpg" gives "a.jpg". The
        /// setter stores the full value and wraps it in will/did change calls so bound views
        /// refresh.
        /// </summary>
        [Export("fileName")]
        public string fileName{ get{ return Path.GetFileName(_fileName); } set{ WillChangeValue("fileName"); _fileName = value; DidChangeValue("fileName"); } }
        [Export("icon")]
        public NSImage icon {
            get {
                try {
                    // The cache is created lazily on first access, and because it is static every
                    // instance shares its limit of 1000 entries.
                    if (_cache == null) {
                        _cache = new NSCache ();
                        _cache.CountLimit = 1000;
                    }

                    // check for cache hit
                    var foundObj = _cache.ObjectForKey (new NSString (_fileName)) as NSDictionary;
                    // A hit returns the stored thumbnail without reading the file again; the same
                    // dictionary also holds the strings imageToolTip reads.
                    if (foundObj != null) {
                        // cache hit
                        return foundObj.ValueForKey (new NSString ("thumbImage")) as NSImage;
                    }

                    // cache miss
                    NSImage newImage = null;

                    var url = NSUrl.FromFilename (_fileName);
                    var imageSource = CGImageSource.FromUrl (url);
                    var options = new CGImageThumbnailOptions ();
                    // CreateThumbnailFromImageAlways builds the thumbnail from the full image
                    // rather than from one embedded in the file, and MaxPixelSize caps its longer
                    // side at 300 pixels.
                    options.CreateThumbnailFromImageAlways = true;
                    options.MaxPixelSize = 300;

                    var cgImage = imageSource.CreateThumbnail (0, options);
                    // Properties of image index 0 supply the orientation and pixel size. The
                    // thumbnail is not transformed by ImageIO here, so the orientation is applied
                    // by hand below.
                    var imageProperties = imageSource.CopyProperties (new CGImageOptions (), 0);

                    // The NSImage takes the thumbnail's pixel size as its point size.
                    newImage = new NSImage (cgImage, new CGSize (cgImage.Width, cgImage.Height));

                    // check image rotation

                    var orientation = imageProperties.ObjectForKey (new NSString ("Orientation")) as NSNumber;
                    // Orientation values 2 to 8 select the flip and rotate combinations below; 1
                    // or any other value leaves the thumbnail as decoded. For 5 and 7 the rotation
                    // runs before the flip, and the flip then acts on the already rotated canvas.
                    if (orientation != null) {
                        if (orientation.NUIntValue == 2) { // flip horizontally
                            newImage = flipImage_Horizontally (newImage, true);
                        } else if (orientation.NUIntValue == 3) { // rotate 180 degrees
                            newImage = rotatedImage (newImage, 180);
                        } else if (orientation.NUIntValue == 4) { // flip vertically
                            newImage = flipImage_Horizontally (newImage, false);
                        } else if (orientation.NUIntValue == 5) { // flip horizontally & roate clockwise 90 degrees
                            newImage = rotatedImage (newImage, 90);
                            newImage = flipImage_Horizontally(newImage, false);
                        } else if (orientation.NUIntValue == 6) { // rotate counter-clockwise 90 degrees
                            newImage = rotatedImage (newImage, -90);
                        } else if (orientation.NUIntValue == 7) { // flip horizontally & rotate counter-clockwise 90 degrees
                            newImage = rotatedImage (newImage, 90);
                            newImage = flipImage_Horizontally(newImage, true);
                        } else if (orientation.NUIntValue == 8) { // rotate clockwise 90 degrees
                            newImage = rotatedImage (newImage, 90);
                        }
                    }

                    // caclulate dimensions and filesize

                    var dimensionsString = dimensionsWithImageProperties (imageProperties);
                    // The size comes from the file's attributes and is formatted in the file-count
                    // style, giving strings such as "2.3 MB".
                    var sizeString = NSByteCountFormatter.Format((long)(NSFileManager.DefaultManager.GetAttributes(_fileName)).Size.Value, NSByteCountFormatterCountStyle.File);

                    // save to cache
                    var imageDict = new NSMutableDictionary ();
                    imageDict.SetValueForKey (newImage, new NSString ("thumbImage"));
                    imageDict.SetValueForKey (new NSString (dimensionsString), new NSString ("dimensionsString"));
                    imageDict.SetValueForKey (new NSString (sizeString), new NSString ("sizeString"));
                    // The whole dictionary is cached, even though callers of icon use only the
                    // thumbnail.
                    _cache.SetObjectforKey (imageDict, new NSString (_fileName));

                    // return icon
                    return newImage;
                } catch (Exception e) {
                    // Any exception, such as a null image source or thumbnail for an unreadable
                    // file, returns the workspace icon and caches nothing, so the next access
                    // tries again.
                    return NSWorkspace.SharedWorkspace.IconForFile (_fileName);
                }
            }
        }

        /// <summary>
        /// Draws the image into a new canvas of the same size through a mirror transform. With
        /// horizontally true, x becomes width minus x; otherwise y becomes height minus y. The
        /// translation term keeps the result inside the canvas, e.g. in a 300-wide image x=0 lands
        /// at 300.
        /// </summary>
        private NSImage flipImage_Horizontally(NSImage image, bool horizontally)
        {
            var transform = new NSAffineTransform();
            var size = image.Size;

            var xform = new CGAffineTransform(-1, 0, 0, 1, size.Width, 0);
            var yform = new CGAffineTransform(1, 0, 0, -1, 0, size.Height);

            var flippedImage = new NSImage(size);
            flippedImage.LockFocus();

            transform.TransformStruct = horizontally ? xform : yform;
            transform.Concat();
            image.Draw(
                new CGPoint(0, 0),
                new CGRect (0, 0, size.Width, size.Height),
                NSCompositingOperation.SourceOver,
                1);
            flippedImage.UnlockFocus();
            return flippedImage;
        }

        /// <summary>
        /// Rotates about the image centre: the image is drawn centred on the origin, rotated, then
        /// moved to the centre of the new canvas, because AppendTransform applies the translation
        /// after the rotation. For multiples of 90 the canvas swaps or keeps width and height, e.g.
        /// 300x200 at 90 degrees gives a 200x300 canvas centred at (100,150). Any other angle gets
        /// a square of the longer side plus 20, 320x320 here.
        /// </summary>
        private NSImage rotatedImage(NSImage image, int degrees)
        {
            if (degrees == 0)
                return image;

            var oldSize = image.Size;
            var newSize = new CGSize();

            switch (degrees) {
            case 90:
            case 270:
            case -90:
            case -270:
                newSize = new CGSize (oldSize.Height, oldSize.Width);
                break;
            case 180:
            case -180:
                newSize = oldSize;
                break;
            default:
                newSize = new CGSize (20 + Math.Max(oldSize.Width, oldSize.Height), 20 + Math.Max(oldSize.Width, oldSize.Height));
                break;
            }

            var transform = new NSAffineTransform ();
            transform.RotateByDegrees (degrees);
            var translate = new NSAffineTransform ();
            translate.Translate (newSize.Width/2, newSize.Height/2);
            transform.AppendTransform (translate);
            var retVal = new NSImage (newSize);
            retVal.LockFocus ();
            transform.Concat ();
            var imageRect = new CGRect (new CGPoint (0,0), new CGSize (oldSize.Width, oldSize.Height));
            var point = new CGPoint (-oldSize.Width / 2, -oldSize.Height / 2);
            image.Draw (point, imageRect, NSCompositingOperation.SourceOver, 1);
            retVal.UnlockFocus ();

            return retVal;
        }

        /// <summary>
        /// Builds "W x H px\n" from the pixel size properties, or just "\n" when either is missing,
        /// so the result always ends in a newline.
        /// </summary>
        private string dimensionsWithImageProperties(NSDictionary imageProperties)
        {
            string dimensionsFormat = "{0} x {1} px\n";
            if (imageProperties != null) {
                var width = imageProperties.ObjectForKey (new NSString ("PixelWidth")) as NSNumber;
                var height = imageProperties.ObjectForKey (new NSString ("PixelHeight")) as NSNumber;
                if ((width != null) && (height != null)) {
                    // should account for rotation that changes width/height
                    var orientation = imageProperties.ObjectForKey (new NSString ("Orientation")) as NSNumber;
                    if (orientation != null) {
                        var value = orientation.NIntValue;
                        // if 90 degree rotation, swap width & height
                        if ((value == 5) || (value == 6) || (value == 7) || (value == 8)) {
                            var temp = width;
                            width = height;
                            height = temp;
                        }
                    }
                    return String.Format (dimensionsFormat, width.NIntValue, height.NIntValue);
                }
            }
            return "\n";
        }

        /// <summary>
        /// A 45x45 thumbnail that fills the square and crops the longer side equally at both ends.
        /// It is decoded from the full file on every read, with no caching.
        /// </summary>
        [Export("SmallIcon")]
        public NSImage SmallIcon {
            get {
                try {
                    var nsImg = new NSImage (_fileName);
                    int dim = 45;
                    CGBitmapContext bitmap = CGBitmapContextExtensions.CreateRgbaBitmapContext (dim, dim);
                    nfloat w, h, x, y;
                    // Example: a 90x60 image gets h=45, w=67.5 and x=-11.25, so 11.25 points are
                    // cut from each side; a square image fits exactly.
                    if (nsImg.Size.Width > nsImg.Size.Height) {
                        h = dim;
                        y = 0;
                        w = dim * nsImg.Size.Width / nsImg.Size.Height;
                        x = (dim - w) / 2;
                    } else if (nsImg.Size.Width < nsImg.Size.Height) {
                        w = dim;
                        x = 0;
                        h = dim * nsImg.Size.Height / nsImg.Size.Width;
                        y = (dim - h) / 2;
                    } else {
                        w = h = dim;
                        x = y = 0;
                    }
                    bitmap.DrawImage (new CGRect (x, y, w, h), nsImg.CGImage);

                    return new NSImage (bitmap.ToImage (), new CGSize (dim, dim));
                } catch (Exception e) {
                    return NSWorkspace.SharedWorkspace.IconForFile (_fileName);
                }
            }
        }
        [Export("filePath")]
        public string filePath{ get{ return (new NSString ("file://" + _fileName)).CreateStringByAddingPercentEscapes (NSStringEncoding.UTF8).ToString (); } }
        [Export("imageToolTip")]
        public NSAttributedString imageToolTip{ get{
                var toolTip = new NSMutableAttributedString ();
                try {
                    // Reading icon fills the shared cache for this path. If icon fell back to the
                    // workspace icon there is no entry, the dictionary is null, and the resulting
                    // exception leaves the tooltip empty.
                    _ = icon;
                    var dictionary = _cache.ObjectForKey (new NSString (_fileName)) as NSDictionary;
                    var dimensions = dictionary.ObjectForKey (new NSString ("dimensionsString")) as NSString;
                    var filesize = dictionary.ObjectForKey (new NSString ("sizeString")) as NSString;
                    var black = NSColor.Black;
                    int fontsize = 11;

                    // Four pairs of a localized bold label followed by a plain value: folder,
                    // format, dimensions and size. The format is the extension without its dot in
                    // capitals, e.g. ".jpg" gives "JPG image". A path with no extension makes
                    // Remove throw, which also leaves the tooltip empty.
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Folder: ".ForKey (), fontsize, black, NSTextAlignment.Left, "HelveticaNeue-Bold"));
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (Path.GetDirectoryName (_fileName) + "\n", fontsize, black, NSTextAlignment.Left, "HelveticaNeue"));
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Format: ".ForKey (), fontsize, black, NSTextAlignment.Left, "HelveticaNeue-Bold"));
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (Path.GetExtension (_fileName).Remove (0, 1).ToUpper () + " image\n", fontsize, black, NSTextAlignment.Left, "HelveticaNeue"));
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Dimensions: ".ForKey (), fontsize, black, NSTextAlignment.Left, "HelveticaNeue-Bold"));
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (dimensions, fontsize, black, NSTextAlignment.Left, "HelveticaNeue"));
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("File Size: ".ForKey (), fontsize, black, NSTextAlignment.Left, "HelveticaNeue-Bold"));
                    toolTip.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (filesize, fontsize, black, NSTextAlignment.Left, "HelveticaNeue"));
                } catch (Exception e) {
                    Console.WriteLine("Exception: {0}", e.Message);
                    toolTip = new NSMutableAttributedString ();
                }
                // The field is rebuilt on each read and holds only the most recent result.
                _imageToolTip = toolTip;
                return _imageToolTip;
                }}
        [Export("selected")]
        public bool selected{ get{ return _selected; } set{ WillChangeValue("selected"); _selected = value; DidChangeValue("selected"); } }

        string _fileName;
        bool _selected;
        NSAttributedString _imageToolTip;
        /// <summary>
        /// Static, so one cache serves every model in the process.
        /// </summary>
        static NSCache _cache;

        public FileBrowserModel ()
        {
        }

        /// <summary>
        /// Stores the full path; assigning selected through the property raises change
        /// notifications even during construction.
        /// </summary>
        public FileBrowserModel (string filename)
        {
            _fileName = filename;
            selected = false;
        }

        [Action ("buttonClicked:")]
        public void buttonClicked (NSObject sender)
        {
            // The notification object is the sender's string description, not this model, so
            // observers receive only that string.
            NSNotificationCenter.DefaultCenter.PostNotificationName (kDeleteFromRecentFilesArrayNotification, new NSString (sender.ToString ()));
        }
    }
}
