using System;
using PhotoEraser.Mac;

namespace DisplayingImageLib
{
	/// <summary>
	/// What is known of the displayed image: its crop format, and its angle for those who follow it.
	/// </summary>
	public class DisplayingImageModel
	{
		public static DisplayingImageModel Instance { get; } = new DisplayingImageModel();

		CropFormat _cropFormat;

		public event EventHandler<int> AngleChanged = (s, e) => { };
		public event EventHandler<CropFormat> CropFormatChanged = (s, e) => { };

		public CropFormat CropFormat
		{
			get { return _cropFormat; }
			set
			{
				_cropFormat = value;
				CropFormatChanged(this, value);
			}
		}
	}
}
