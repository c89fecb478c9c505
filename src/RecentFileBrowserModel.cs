/*
 * An Objective-C exported model for one recent photo, built around the string in _fileName, which
 * icon treats as a thumbnail path. Reading icon fills a static NSCache with the dictionary
 * PreviewHelper returns for the photo. fileName and imageToolTip read that cached dictionary, so
 * they depend on icon having run; imageToolTip reads icon itself. Failures fall back to the
 * workspace file icon, an empty string or an empty tooltip. buttonClicked posts a notification for
 * removing an item from the recent list.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

using PhotoEditor.Shared;
using System.IO;

namespace PhotoEraser.Mac
{
	[Register ("RecentFileBrowserModel")]
	public class RecentFileBrowserModel : NSObject
	{
		string _fileName;
		bool   _selected;
		NSAttributedString _imageToolTip;

		/// <summary>
		/// Notification name used by buttonClicked.
		/// </summary>
		public static string kDeleteFromRecentFilesArrayNotification = "DeleteFromRecentFilesArrayNotification";

		/// <summary>
		/// Shared by every item and created on the first icon read. It holds PreviewHelper
		/// dictionaries keyed by _fileName, at most 1000.
		/// </summary>
		static NSCache _cache;

		[Export ("fileName")]
		public string fileName { 
			get 
			{
				try
				{
					// Maps the cached thumbPath back to the source photo and returns that photo's
					// last path component. Before icon has cached an entry, or on any other
					// failure, the catch returns an empty string.
					var thumbPath = ((NSDictionary)_cache.ObjectForKey(new NSString(_fileName))).ObjectForKey(new NSString("thumbPath")) as NSString;	
					return new NSString(PreviewHelper.sharedInstance().pathWithThumbPath(thumbPath.ToString())).LastPathComponent.ToString();
				}
				catch 
				{
					return  "";
				}
			} 
			set 
			{
				WillChangeValue ("fileName");
				_fileName = value;
				DidChangeValue ("fileName");
			}
		}

		[Export ("icon")]
		public NSImage icon {
			get { 
				try{

					if(_cache == null)
					{
						_cache= new NSCache();
						_cache.CountLimit = 1000;
					}


					// A hit returns the cached thumbImage without disk access. NSCache may evict
					// entries, and the next read then rebuilds the entry.
					var cachedEntry = _cache.ObjectForKey(new NSString(_fileName));


					if(cachedEntry!=null)
					{						
						return (NSImage)cachedEntry.ValueForKey(new NSString("thumbImage"));						
					}
					else
					{
						// A miss maps the thumbnail path back to its photo and asks PreviewHelper
						// for the entry. A null result makes the next line throw into the catch.
						var oriPath = PreviewHelper.sharedInstance().pathWithThumbPath(_fileName);
						var recentThumbDict = PreviewHelper.sharedInstance().recentThumbDictWithPath(oriPath);

						var result = (NSImage)recentThumbDict.ValueForKey(new NSString("thumbImage"));
						// The whole dictionary is cached so the other properties can read its path
						// and strings.
						_cache.SetObjectforKey(recentThumbDict, new NSString(_fileName));
						return  result ;

					}


				}
				catch(Exception e){
					return NSWorkspace.SharedWorkspace.IconForFile (_fileName);
				}
			} 
		}
			
		[Export ("SmallIcon")]
		public NSImage SmallIcon {
			get { 
				try
				{					
					// Builds a 45 x 45 aspect-fill icon from the file at _fileName: the shorter
					// side scales to 45 and the longer side is centred and cropped.
					var sourceImage = new NSImage(_fileName);
					var smallSide = 45;

					var bitmap = CGBitmapContextExtensions.CreateRgbaBitmapContext(smallSide, smallSide);

					var baseWidth = smallSide;
					var baseHeight = smallSide;

					CGContext context = bitmap;
					nfloat width;
					nfloat height;
					nfloat top;
					nfloat left;

					if (sourceImage.Size.Width > sourceImage.Size.Height)
					{
						height = baseHeight;
						top = 0;
						// 300 x 200 gives width 45 * 300 / 200 = 67.5 and left (45 - 67.5) / 2 =
						// -11.25, cutting equal strips from both sides.
						width = baseWidth * sourceImage.Size.Width / sourceImage.Size.Height;
						left = (baseWidth - width) / 2;
					}
					else if (sourceImage.Size.Width < sourceImage.Size.Height)
					{
						width = baseWidth;
						left = 0;
						height = baseHeight * sourceImage.Size.Height / sourceImage.Size.Width;
						top = (baseHeight - height) / 2;
					}
					else
					{
						top = 0;
						left = 0;
						width = baseWidth;
						height = baseHeight;
					}
					context.DrawImage(new CGRect(left, top, width, height), sourceImage.CGImage);


					return new NSImage(bitmap.ToImage(), new CGSize(smallSide, smallSide));
				
				}
				catch(Exception e){
					return NSWorkspace.SharedWorkspace.IconForFile (_fileName);
				}
			} 
		}
		
		[Export ("filePath")]
		public string filePath {
			get { return NSUrlUtilities_NSString.CreateStringByAddingPercentEscapes (new NSString("file://"+_fileName),NSStringEncoding.UTF8).ToString(); }
		}

		[Export ("imageToolTip")]
		public NSAttributedString imageToolTip {
			get { 
				var tipString = new NSMutableAttributedString();

				try
				{
					// Reading icon ensures this item's dictionary is cached; the value is
					// discarded.
					_ = icon;

					var currentDict = (NSDictionary)_cache.ObjectForKey(new NSString(_fileName));

					var dimensionString = currentDict.ObjectForKey(new NSString("dimensionsString")) as NSString;
					var sizeString = currentDict.ObjectForKey(new NSString("sizeString")) as NSString;
					var thumbPath = currentDict.ObjectForKey(new NSString("thumbPath")) as NSString;	
					var originalPath = PreviewHelper.sharedInstance().pathWithThumbPath(thumbPath.ToString());

					var color = NSColor.Black;

					var fontSize = 11;

					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Folder: ".ForKey (), fontSize, color, NSTextAlignment.Left, "HelveticaNeue-Bold"));
					// The Folder row shows the full source photo path.
					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (originalPath + "\n", fontSize, color, NSTextAlignment.Left, "HelveticaNeue"));
					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Format: ".ForKey (), fontSize, color, NSTextAlignment.Left, "HelveticaNeue-Bold"));
					// Extension without its dot, upper-cased; empty for a path with no extension.
					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (System.IO.Path.GetExtension(originalPath).TrimStart('.').ToUpper() + " image\n", fontSize, color, NSTextAlignment.Left, "HelveticaNeue"));
					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Dimensions: ".ForKey (), fontSize, color, NSTextAlignment.Left, "HelveticaNeue-Bold"));
					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (dimensionString, fontSize, color, NSTextAlignment.Left, "HelveticaNeue"));
					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("File Size: ".ForKey (), fontSize, color, NSTextAlignment.Left, "HelveticaNeue-Bold"));
					tipString.Append (PERConstants.sharedObject ().getAttrStringButtonTitleWhite (sizeString, fontSize, color, NSTextAlignment.Left, "HelveticaNeue"));
				}
				catch(Exception e){
					// Any failure leaves an empty tooltip rather than a partly built one.
					Console.WriteLine("Exception: {0}",e.Message);
					tipString =  new NSMutableAttributedString ();
				}

				_imageToolTip = tipString;
				return _imageToolTip; 
			}
		}

		[Export ("selected")]
		public bool selected { 
			get { 
				return _selected;
			} 
			set { 
				WillChangeValue ("selected");
				_selected = value;
				DidChangeValue ("selected");
			}
		}

		public RecentFileBrowserModel () {}

		public RecentFileBrowserModel (string filename) 
		{
			_fileName = filename;
			// Set through the property so KVO observers see the change.
			selected = false;
		}

		[Action ("buttonClicked:")]
		public void buttonClicked(NSObject sender)
		{
			// The notification object is the sender's ToString text.
			NSNotificationCenter.DefaultCenter.PostNotificationName(kDeleteFromRecentFilesArrayNotification,  new NSString( sender.ToString()));
		}
	}
}
