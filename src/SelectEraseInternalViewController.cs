using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// The select and erase tool chooser; this version of the app keeps only its list of tools,
	/// which the select and erase panel reports.
	/// </summary>
	public class SelectEraseInternalViewController : NSViewController
	{
		public enum SelectEraseTool
		{
			None,
			BrushSelect,
			BrushErase,
			CurveSelect,
			PolygonSelect,
			RectangleSelect
		}
	}
}
