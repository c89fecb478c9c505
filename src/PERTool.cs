/*
 * Base for the editing tools: each resets itself, handles press, drag and release, and supplies a
 * cursor for a location and zoom.
 */
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
    public abstract class PERTool : NSObject
    {
        public abstract void Reset();
        public abstract void MouseDown(CGPoint point);
        public abstract void MouseDragged(CGPoint point);
        public abstract void MouseUp(CGPoint point);
        public abstract NSCursor Cursor(CGPoint location, float zoomScale);

        public virtual CGImage MaskImage { get { return null; } }

    }
}
