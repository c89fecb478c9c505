/*
 * Extension that looks up a string's localized text in the main bundle.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	public static class LocalizationExtensions
	{
		public static String ForKey(this string translateKey)
		{
			return NSBundle.MainBundle.LocalizedString(translateKey, null);
		}
	}
}
