// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using System.Linq;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	partial class ImageVisibilityPercentageWindowController
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
