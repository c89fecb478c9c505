/*
 * Keeps a one-key status dictionary in a plist under the user's Application Support folder and
 * uses it to decide whether the app counts as activated. The constructor fixes the file path.
 * requestActivation, updateEraserM, resetEraserM and activateEraserM each rewrite the file with a
 * different status value, and the first two then launch the app found two folders above the main
 * bundle. eraserMStatus reads the value back and didBecomeActive turns it into isActivated.
 * watermarkImageWithImage, with imageWithColor as its helper, erases a tiled pattern from a copy
 * of an image.
 */
using System;
using System.Diagnostics;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	public class ActivationHelper : NSObject
	{
		private string _syromexPath;
		/// <summary>
		/// Holds the folder path while the constructor runs, and afterwards the plist path that
		/// every status read and write uses.
		/// </summary>
		private string _eraserInfoDictionaryPath;

		/// <summary>
		/// Set by activateEraserM and recomputed by didBecomeActive; eraserMStatus leaves it
		/// untouched.
		/// </summary>
		public bool isActivated;

		#region Constructors

		public ActivationHelper ()
		{
			//make sure path exists
			var fileSystemPaths = NSFileManager.DefaultManager.GetUrls(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.User);
			// Only the first user-domain Application Support URL is used.
			_syromexPath = fileSystemPaths[0].Path + "/syromex";
			_eraserInfoDictionaryPath = _syromexPath + "/Photo Eraser";

			// The folder is created, with any missing parents, before the file name is appended,
			// so the directory made is the folder and not one named after the plist.
			if (!NSFileManager.DefaultManager.FileExists (_eraserInfoDictionaryPath))
				NSFileManager.DefaultManager.CreateDirectory (_eraserInfoDictionaryPath, true, null);

			_eraserInfoDictionaryPath += "/com.syromex.macos.PhotoEraserM.plist";
		}
        #endregion

        #region Custom Actions
        public void requestActivation()
        {
            // Each writer builds a fresh dictionary, so the file is replaced as a whole and holds
            // only key d afterwards; here the value is 1.
            var infomationDict = new NSMutableDictionary();
            infomationDict.Add(new NSString("d"), new NSNumber(1));

            // The status is on disk before the launch below starts.
            infomationDict.WriteToFile(_eraserInfoDictionaryPath, true);
            startLauncher();
        }

		public void startAppWithIdentifier(string identifier)
		{
			var sw = NSWorkspace.SharedWorkspace;
			var theOptions = default(NSWorkspaceLaunchOptions);
			var theIdentifier = IntPtr.Zero;
			var appleEvent = new NSAppleEventDescriptor ();

			sw.LaunchApp (identifier, theOptions, appleEvent, theIdentifier);
		}
			
		public void startLauncher()
		{
			var sw = NSWorkspace.SharedWorkspace;
			var reference = IntPtr.Zero;
			var appleEvent = new NSAppleEventDescriptor ();
			// Two path components are stripped from the main bundle path: a bundle at /A/B/C.app
			// gives a directory URL for /A.
			var url = new NSUrl (new NSString (NSBundle.MainBundle.BundlePath).DeleteLastPathComponent ().DeleteLastPathComponent (), true);
			var error = new NSError ();
			sw.LaunchApplication (url, NSWorkspaceLaunchOptions.Async | NSWorkspaceLaunchOptions.AllowingClassicStartup, new NSDictionary(), error);
		}
			
		public int eraserMStatus()
		{
            // A missing file reads as status 0, the same value resetEraserM writes.
            if (!NSFileManager.DefaultManager.FileExists(_eraserInfoDictionaryPath))
            {
                return 0;
            }

			var sattusInformationDict = new NSDictionary (_eraserInfoDictionaryPath);
			var statusString = new NSString ("d");
			// Expects an NSNumber under key d, as every writer in this class stores; Int16Value
			// still holds 846.
			var statusNumber = (NSNumber)sattusInformationDict.ObjectForKey ((NSObject)statusString);

			return statusNumber.Int16Value;
		}
			
		public void resetEraserM()
		{
			var infomationDict = new NSMutableDictionary ();
			infomationDict.Add(new NSString("d"), new NSNumber(0));

			infomationDict.WriteToFile (_eraserInfoDictionaryPath, true);
		}

		public void activateEraserM()
		{
			var infomationDict = new NSMutableDictionary ();
			// 846 is the only value didBecomeActive treats as activated; the flag is also set in
			// memory so no re-read is needed.
			infomationDict.Add(new NSString("d"), new NSNumber(846));
			
			isActivated = true;

			infomationDict.WriteToFile (_eraserInfoDictionaryPath, true);
		}

        public void updateEraserM()
        {
            var infomationDict = new NSMutableDictionary();
            infomationDict.Add(new NSString("d"), new NSNumber(3));

            infomationDict.WriteToFile(_eraserInfoDictionaryPath, true);
            startLauncher();
        }
		#endregion

		#region Singleton

		private static ActivationHelper singleInstance;

		public static ActivationHelper sharedObject(){
			if (singleInstance == null) {
				singleInstance = new ActivationHelper ();
			}

			return singleInstance;
		}

		#endregion

		  #region Image Process

        public CGImage watermarkImageWithImage(CGImage backgroundCGImage)
        {
            // CGSize.Empty lets the NSImage take its size from the CGImage.
            var backgroundImage = new NSImage(backgroundCGImage, CGSize.Empty);

            var tiffData = NSData.FromFile(NSBundle.MainBundle.ResourcePath + "/images/wm");
            // The resource becomes a pattern colour, so filling a rectangle with it tiles the
            // image.
            var color = NSColor.FromPatternImage(new NSImage(tiffData));

            var watermarkImage = imageWithColor(color, backgroundImage.Size);

            // An empty 8-bit RGBA bitmap the size of the photo; later drawing lands in it because
            // its context is made current.
            var imgBitmap = new NSBitmapImageRep(
                IntPtr.Zero, (nint)backgroundImage.Size.Width,
                (nint)backgroundImage.Size.Height,
                8, 4, true,
                false, NSColorSpace.DeviceRGB, 0, 0);

            var aContext = NSGraphicsContext.FromBitmap(imgBitmap);
            aContext.CGContext.InterpolationQuality = CGInterpolationQuality.High;
            NSGraphicsContext.CurrentContext = aContext;

            var imgRect = new CGRect(0, 0, backgroundImage.Size.Width, backgroundImage.Size.Height);
            // Unless the resource is exactly 32250 bytes long, the still-empty bitmap is returned
            // without the photo drawn into it.
            if (tiffData.Length != 32250)
            {
                return imgBitmap.CGImage;
            }
            backgroundImage.Draw(imgRect);

            // DestinationOut removes the photo's pixels where the pattern is opaque, scaled by the
            // 0.35 fraction, so the watermark appears as partly transparent areas rather than
            // added colour.
            watermarkImage.DrawInRect(imgRect, imgRect, NSCompositingOperation.DestinationOut, 0.35f);

            return imgBitmap.CGImage;
        }

        public NSImage imageWithColor(NSColor color, CGSize size)
        {
            var bitmap = new NSBitmapImageRep(
                IntPtr.Zero, (nint)size.Width,
                (nint)size.Height,
                8, 4, true,
                false, NSColorSpace.DeviceRGB, 0, 0);
            // Point size equals pixel size, so one point maps to one pixel.
            bitmap.Size = size;

            var context = NSGraphicsContext.FromBitmap(bitmap);
            context.CGContext.InterpolationQuality = CGInterpolationQuality.High;
            context.SaveGraphicsState();
            NSGraphicsContext.CurrentContext = context;

            // With a pattern colour, the swatch fill tiles the pattern across the whole size.
            color.DrawSwatchInRect(new CGRect(0, 0, size.Width, size.Height));
            context.RestoreGraphicsState();

            var newImage = new NSImage(size);
            newImage.AddRepresentation(bitmap);

            return newImage;
        }
        #endregion

        public void didBecomeActive()
        {
            // Only the exact status 846 counts; 0, 1, 3 or a missing file all clear the flag.
            if (eraserMStatus() == 846)
            {
                isActivated = true;
            }
            else
            {
                isActivated = false;
            }
        }
	}
}
