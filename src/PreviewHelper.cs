/*
 * Keeps a persistent index of recently opened photos in a per-user Application Support folder
 * named after the bundle identifier. Thumbs/Recent in that folder holds JPEG thumbnails and
 * recent.plist, a dictionary keyed by each source photo's plain file path. recentThumbDictWithPath
 * serves a stored entry or builds one through addRecentThumbWithPath, which makes an
 * orientation-corrected thumbnail with the rotate and flip helpers. Adding and deleting both write
 * recentDict back to the plist at once. Callers reach it through the lazily created shared
 * instance.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using ImageIO;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	public class PreviewHelper
	{
		/// <summary>
		/// Full path of the Thumbs/Recent folder; thumbnail files and recent.plist sit directly
		/// inside it.
		/// </summary>
		public NSString recentPath;
		/// <summary>
		/// In-memory copy of recent.plist: source photo path to a dictionary with thumbPath,
		/// dimensionsString and sizeString.
		/// </summary>
		public NSMutableDictionary recentDict;
		/// <summary>
		/// Created on the first sharedInstance call and reused after that.
		/// </summary>
		private static PreviewHelper _sharedInstance;

		public PreviewHelper()
		{
			var bundleID = NSBundle.MainBundle.InfoDictionary.ObjectForKey(new NSString("CFBundleIdentifier")) as NSString;

			var paths = NSFileManager.DefaultManager.GetUrls(NSSearchPathDirectory.ApplicationSupportDirectory,
			                                              NSSearchPathDomain.User);
			// Uses the first user Application Support URL returned.
			var appSupportDirectory = new NSString(paths[0].Path);
			var imageDirForApp = appSupportDirectory.AppendPathComponent(bundleID);
			if (!NSFileManager.DefaultManager.FileExists(imageDirForApp))
			{
				NSFileManager.DefaultManager.CreateDirectory(imageDirForApp, true, null);
			}

			NSString imageDirForThumbs = imageDirForApp.AppendPathComponent(new NSString("Thumbs"));
			recentPath = imageDirForThumbs.AppendPathComponent(new NSString("Recent"));
			if (!NSFileManager.DefaultManager.FileExists(recentPath))
			{
				// Creating with intermediate directories also makes Thumbs, so Thumbs needs no
				// check of its own.
				NSFileManager.DefaultManager.CreateDirectory(recentPath, true, null);
			}

			NSString recentDictPath = recentPath.AppendPathComponent(new NSString("recent.plist"));
			// A first run writes an empty plist; later runs load the stored index.
			if (!NSFileManager.DefaultManager.FileExists(recentDictPath))
			{
				recentDict = new NSMutableDictionary();
				recentDict.WriteToFile(recentDictPath, true);
			}
			else 
			{
				recentDict = NSMutableDictionary.FromFile(recentDictPath);
			}
		}

		public static PreviewHelper sharedInstance()
		{
			if (_sharedInstance == null) {
				_sharedInstance = new PreviewHelper();
			}
			return _sharedInstance;
		}

		public NSDictionary addRecentThumbWithPath(string pathString)
		{
			if (pathString.Contains("file://"))
			{
				NSUrl url = new NSUrl(pathString);
				pathString = url.Path.ToString();
			}

			NSImage thumbnail = null;

			// ImageIO builds a thumbnail of image 0 with its longer side at most 300 pixels, from
			// the full image even if the file embeds a thumbnail; its pixels keep the stored
			// orientation.
			CGImageSource imageSource = CGImageSource.FromUrl(NSUrl.FromFilename(pathString));
			CGImageThumbnailOptions options = new CGImageThumbnailOptions();
			options.CreateThumbnailFromImageAlways = true;
			options.MaxPixelSize = 300;
			CGImage imageThumbnail = imageSource.CreateThumbnail(0, options);
			NSDictionary imageProperties = imageSource.CopyProperties(new CGImageOptions(), 0);
			thumbnail = new  NSImage(imageThumbnail,new CGSize(imageThumbnail.Width, imageThumbnail.Height));

			// Orientation values 2 to 8 each get the flip, rotation or pair below; a missing key
			// or any other value leaves the thumbnail unchanged.
			var orientation = imageProperties.ObjectForKey(new NSString("Orientation")) as NSNumber;
			if (orientation != null)
			{
				if (orientation.NUIntValue == 2)
				{
					thumbnail = PreviewHelper.sharedInstance().flipImage_Horizontally(thumbnail, true);
				}
				else if (orientation.NUIntValue == 3)
				{
					thumbnail = PreviewHelper.sharedInstance().rotatedImage(thumbnail, 180);
				}
				else if (orientation.NUIntValue == 4)
				{
					thumbnail = PreviewHelper.sharedInstance().flipImage_Horizontally(thumbnail, false);
				}
				else if (orientation.NUIntValue == 5)
				{
					// For 5, the thumbnail turns 90 degrees counter-clockwise, then flips top to
					// bottom, since false selects the vertical flip.
					thumbnail = PreviewHelper.sharedInstance().rotatedImage(thumbnail, 90);
					thumbnail = PreviewHelper.sharedInstance().flipImage_Horizontally(thumbnail, false);
				}
				else if (orientation.NUIntValue == 6)
				{
					// -90 turns it clockwise, swapping width and height.
					thumbnail = PreviewHelper.sharedInstance().rotatedImage(thumbnail, -90);
				}
				else if (orientation.NUIntValue == 7)
				{
					thumbnail = PreviewHelper.sharedInstance().rotatedImage(thumbnail, 90);
					thumbnail = PreviewHelper.sharedInstance().flipImage_Horizontally(thumbnail, true);
				}
				else if (orientation.NUIntValue == 8)
				{
					thumbnail = PreviewHelper.sharedInstance().rotatedImage(thumbnail, 90);
				}
			}

			var dimensionString = PreviewHelper.sharedInstance().dimensionsWithImageProperties(imageProperties);
			// File size text in the file count style, taken from the attributes of the plain path.
			var sizeString = NSByteCountFormatter.Format((long)NSFileManager.DefaultManager.GetAttributes(pathString).Size, NSByteCountFormatterCountStyle.File);

			var fileNSString = new NSString(pathString);
			// The thumbnail name joins every path component except the root with dots and appends
			// jpg: /Users/a/b.png becomes Users.a.b.png.jpg.
			var fileId = new NSMutableString();
			foreach (var component in fileNSString.PathComponents)
			{
				if (component != "/")
				{
					fileId.Append(new NSString(component + "."));	
				}
			}
			fileId.Append(new NSString("jpg"));


			var thumbPath = recentPath.AppendPathComponent(fileId);
			NSMutableDictionary thumbDict = new NSMutableDictionary();
			thumbDict.Add(new NSString("thumbPath"), thumbPath);
			thumbDict.SetValueForKey(new NSString(dimensionString), new NSString("dimensionsString"));
			thumbDict.SetValueForKey(new NSString(sizeString), new NSString("sizeString"));



			// Stores a copy made before thumbImage is added, so the plist holds only the path and
			// the two strings.
			recentDict.Add(fileNSString, new NSDictionary(thumbDict));

			var recentPathString = recentPath.AppendPathComponent(new NSString("recent.plist"));
			recentDict.WriteToFile(recentPathString, true);
			// Saves the thumbnail atomically as a JPEG at compression 0.7.
			PreviewHelper.sharedInstance().compressedImageDataWithImage(thumbnail, (nfloat)0.7).Save(thumbPath, true);
			// Only the returned dictionary carries the image.
			thumbDict.SetValueForKey(thumbnail, new NSString("thumbImage"));
			return thumbDict;
		}


		public NSDictionary recentThumbDictWithPath(string pathString)
		{
			NSDictionary result;
			try
			{
				if (pathString.Contains("file://"))
				{
					NSUrl url = new NSUrl(pathString);
					pathString = url.Path.ToString();
				}


				NSString pathNSString = new NSString(pathString);

				// A hit reuses the stored thumbnail file; a miss builds a new entry when the photo
				// is readable.
				NSDictionary thumbDict = recentDict.ObjectForKey(pathNSString) as NSDictionary;

				if (thumbDict != null)
				{
					//Entry already exists. Just load the image.
					var thumbPath = thumbDict.ObjectForKey(new NSString("thumbPath")) as NSString;

					var thumbUrl = new NSUrl(thumbPath, false);

					// Checks the source photo and loads the stored thumbnail file.
					if (NSFileManager.DefaultManager.IsReadableFile(pathString))
					{
						var thumbImage = new NSImage(thumbUrl);
						// A mutable copy takes thumbImage, so the entry in recentDict stays free
						// of the image.
						NSMutableDictionary retDict = new NSMutableDictionary(thumbDict);
						retDict.SetValueForKey(thumbImage, new NSString("thumbImage"));
						result = retDict;
					}
					else
					{
						// A stored entry whose photo is no longer readable gives null, but the
						// entry stays in recentDict.
						result = null;
					}
				}
				else
				{
					// Thumbnail does not exist and so we need to create it with the img path
					var imageUrl = new NSUrl(pathString, false);
					if (NSFileManager.DefaultManager.IsReadableFile(imageUrl.Path))
					{
						result = addRecentThumbWithPath(pathString);
					}
					else
					{
						result = null;
					}
				}
			}
			catch (Exception e)
			{
				result = null;
			}
			return result;
		}


		//Get filePath from given thumbPath
		public string pathWithThumbPath(string thumbPathString)
		{
			if (thumbPathString.Contains("file://"))
			{
				NSUrl url = new NSUrl(thumbPathString);
				thumbPathString = url.Path.ToString();
			}

			// Reverse lookup by a linear scan with exact string comparison. It returns the key,
			// the source photo path, of the first entry whose thumbPath matches, or null when none
			// does.
			foreach (NSString path in recentDict.Keys)
			{
				var thumbDict = recentDict.ObjectForKey(path) as NSDictionary;
				if (thumbDict != null)
				{
					var thumbPath = thumbDict.ObjectForKey(new NSString("thumbPath")) as NSString;
					if (thumbPathString == thumbPath.ToString())
					{
						return path.ToString();
					}
				}
			}
			return null;
		}

		public void deleteRecentThumbWithPath(string pathString)
		{
			if (pathString.Contains("file://"))
			{
				NSUrl url = new NSUrl(pathString);
				pathString = url.Path.ToString();
			}
			NSString pathNSString = new NSString(pathString);
			NSDictionary thumbDict = recentDict.ObjectForKey(pathNSString) as NSDictionary;
			if (thumbDict != null)
			{
				NSString thumbPath = thumbDict.ObjectForKey(new NSString("thumbPath")) as NSString;
				NSError error = new NSError();
				// The error is not checked, so the entry leaves the index even if the file was
				// already gone.
				NSFileManager.DefaultManager.Remove(thumbPath, out error);
				recentDict.Remove(pathNSString);
				var recentPathString = recentPath.AppendPathComponent(new NSString("recent.plist"));
				recentDict.WriteToFile(recentPathString, true);
			}
		}

		public NSData compressedImageDataWithImage(NSImage image, nfloat imageCompression)
		{
			// RGBA bitmap with 8 bits per sample, 4 samples, alpha and no planes, sized to the
			// image's point size cut to whole pixels; the zeros let AppKit choose the row bytes
			// and bits per pixel.
			var imageRepresentation = new NSBitmapImageRep(IntPtr.Zero, 
				(int)image.Size.Width, 
				(int)image.Size.Height, 
				8, 
				4, 
				true, 
				false, 
				NSColorSpace.DeviceRGB, 0, 0);

			imageRepresentation.Size = image.Size;

			// The bitmap context is current only for the draw; the previous context is restored
			// afterwards.
			var previousContext = NSGraphicsContext.CurrentContext;
			NSGraphicsContext context = NSGraphicsContext.FromBitmap(imageRepresentation);
			context.SaveGraphicsState();
			NSGraphicsContext.CurrentContext = context;

			var rect = new CGRect(0, 0, image.Size.Width, image.Size.Height);

			image.DrawInRect(rect,rect,NSCompositingOperation.Copy,(nfloat)1.0);

			context.RestoreGraphicsState();
			NSGraphicsContext.CurrentContext = previousContext;

			// The compression factor runs from 0.0 to 1.0 (0.7 from addRecentThumbWithPath), with
			// progressive encoding.
			var imageProperties = new NSDictionary(NSBitmapImageRep.CompressionFactor,
			                                             new NSNumber(imageCompression),
			                                             NSBitmapImageRep.Progressive,
			                                             new NSNumber(true));

			return imageRepresentation.RepresentationUsingTypeProperties(NSBitmapImageFileType.Jpeg,imageProperties);
		}

		public NSImage flipImage_Horizontally(NSImage image, bool horizontally)
		{
			NSAffineTransform transform = new NSAffineTransform();
			CGSize size = image.Size;
			// x' = width - x mirrors left to right and y' = height - y mirrors top to bottom, both
			// keeping the image inside the same size: at width 300, x 0 lands at x 300.
			CGAffineTransform horizontalFlip = new CGAffineTransform(-1, 0, 0, 1, size.Width, 0);
			CGAffineTransform verticalFlip = new CGAffineTransform(1, 0, 0, -1, 0, size.Height);

			NSImage imageCopy = new NSImage(size);
			imageCopy.LockFocus();

			// true picks the left-right mirror, false the top-bottom one. The transform is applied
			// to the focused copy before the draw.
			transform.TransformStruct = horizontally ? horizontalFlip : verticalFlip;
			transform.Concat();
	
			image.Draw(new CGPoint(0, 0), new CGRect(0, 0, size.Width, size.Height), NSCompositingOperation.Copy, (nfloat)1.0);

			imageCopy.UnlockFocus();

			return imageCopy;
		}

		public NSImage rotatedImage(NSImage image, int degrees)
		{
			if (degrees == 0)
			{
				// 0 degrees returns the same instance, not a copy.
				return image;
			}

			var originalSize = image.Size;
			var newSize = new CGSize();

			// Quarter turns swap width and height, and half turns keep them. Any other angle gets
			// a square of the longer side plus 20, so 300 x 200 at 45 degrees gives 320 x 320.
			switch (degrees)
			{
				case 90:
				case 270:
				case -90:
				case -270:
					newSize = new CGSize(originalSize.Height, originalSize.Width);
					break;
				case 180:
				case -180:
					newSize = originalSize;
					break;
				default:
					newSize = new CGSize(20 + Math.Max(originalSize.Width, originalSize.Height), 20 + Math.Max(originalSize.Width, originalSize.Height));
					break;
			}

			// The appended translate applies after the rotation. The image, drawn centred on the
			// origin, turns about its centre and then moves to the canvas centre. For 300 x 200 at
			// 90 degrees, the corners (-150,-100) to (150,100) rotate to x -100..100 and y
			// -150..150, then shift by (100,150) to fill 200 x 300.
			NSAffineTransform transform = new NSAffineTransform();
			transform.RotateByDegrees(degrees);

			NSAffineTransform translate = new NSAffineTransform();
			translate.Translate(newSize.Width / 2, newSize.Height / 2);
			transform.AppendTransform(translate);

			NSImage rotatedImage = new NSImage(newSize);
			rotatedImage.LockFocus();
			transform.Concat();
		
			var imageRect = new CGRect(new CGPoint(0, 0), new CGSize(originalSize.Width, originalSize.Height));
			var point = new CGPoint(-originalSize.Width / 2, -originalSize.Height / 2);

			image.Draw(point, imageRect, NSCompositingOperation.Copy, (nfloat)1.0);

			rotatedImage.UnlockFocus();

			return rotatedImage;
		}

		//Helper function for recent item tooltip
		public string dimensionsWithImageProperties(NSDictionary imageProperties)
		{
			// Format for the tooltip, ending in a newline. A bare newline is returned when the
			// properties or either pixel key are missing.
			string dimensionsString = "{0} x {1} px\n";
			if (imageProperties != null)
			{
				var width = imageProperties.ObjectForKey(new NSString("PixelWidth")) as NSNumber;
				var height = imageProperties.ObjectForKey(new NSString("PixelHeight")) as NSNumber;
				if (width != null && height != null)
				{
					var orientation = imageProperties.ObjectForKey(new NSString("Orientation")) as NSNumber;
					if (orientation != null)
					{
						// Orientations 5 to 8 hold the picture turned a quarter, so the sides swap
						// to match the display: 4000 x 3000 with orientation 6 reads "3000 x 4000
						// px".
						switch (orientation.NIntValue)
						{
							case 5:
							case 6:
							case 7:
							case 8:
								var swapWidth = width;
								width = height;
								height = swapWidth;
								break;
						}
					}
					return string.Format(dimensionsString, width.NIntValue, height.NIntValue);
				}
			} 

			return "\n";
		}
	}
}
