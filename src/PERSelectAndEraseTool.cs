/*
 * Collects a selection mask for content-aware erasing. SetSize creates a PERImageMask matching the
 * picture; until then, or after Reset, mouse events are ignored. Depending on SelectionStyle,
 * presses, drags and releases paint brush strokes, freehand or polygon outlines, or rectangles
 * into the mask, and closed outlines are filled. Erase runs inpainting over the masked pixels,
 * returns the new image and clears the mask. Each finished change posts
 * kSelectionModifiedNotification with the tool as sender, so observers can redraw from MaskImage
 * or check IsSelectionEmpty.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;

using SolneVo.Imaging;
using SolneVo.Imaging.ContentAware;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{

    public class PERSelectAndEraseTool : PERTool
    {
        /// <summary>
        /// Name of the notification posted after each finished selection change, reset, resize or
        /// erase.
        /// </summary>
        public static String kSelectionModifiedNotification = "SelectionModifiedNotification";
        
        PERImageMask _mask;
        /// <summary>
        /// Pen width for lasso and rectangle outlines, which are filled once closed.
        /// </summary>
        int LASSO_BRUSH_SIZE = 1;
        /// <summary>
        /// Picture size the mask was created for; Erase converts images at this size.
        /// </summary>
        int _imageWidth;
        int _imageHeight;
        /// <summary>
        /// A polygon lasso has its first corner; a rectangle lasso's drag starts here.
        /// </summary>
        bool _polygonStarted;
        /// <summary>
        /// Corner where the rectangle drag began, used on release.
        /// </summary>
        CGPoint _rectangleStart;

        public PERSelectEraseSubpanelViewController.SELECTION_TYPE SelectionStyle { get; set; }
        /// <summary>
        /// Width for FIX and BRUSH strokes, also the diameter of the brush cursor before zooming.
        /// </summary>
        public int BrushSize { get; set; }

        public PERSelectAndEraseTool () : base() 
        {    }

        /// <summary>
        /// Drops the mask entirely, so mouse events are ignored until SetSize is called again.
        /// </summary>
        public override void Reset()
        {
            // Reseting the selection mask
            _mask = null;
            _imageWidth = _imageHeight = 0;
            NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);
        }

        /// <summary>
        /// Replaces any earlier selection with an empty mask of the given size and abandons an
        /// unfinished polygon.
        /// </summary>
        public void SetSize(int width, int height)
        {
            _imageWidth = width;
            _imageHeight = height;
            _mask = new PERImageMask (_imageWidth, _imageHeight);
            _polygonStarted = false;
            NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);
        }

        /// <summary>
        /// Converts the picture and mask at the stored size into a MaskedImage, runs Inpaint with
        /// radius 1 and reads the result back. The mask is then cleared, so the next selection
        /// starts empty; a mask from SetSize is required.
        /// </summary>
        public CGImage Erase(CGImage sourceImage)
        {
            int radius = 1;
            SolneVo.Imaging.Utils.Bgra8[,] targetBgra = sourceImage.ToBGRA8 (_imageWidth, _imageHeight);
            bool[,] imageMask = _mask.ToBool ();
            MaskedImage target = new MaskedImage (targetBgra, imageMask);


            Inpaint impainter = new Inpaint ();
            impainter.DoInpaint (target, radius);

            CGImage image = impainter.Target.Image.GetImage (_imageWidth, _imageHeight);

            _mask.Clear ();
            NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);

            return image;

        }

        public override void MouseDown(CGPoint point)
        {
            if (_mask == null)
            {
                return;
            }

            int x = (int)point.X;
            int y = (int)point.Y;

            // Erase mode is switched on for FIX and off for every other style at each press,
            // before any path is started.
            _mask.SetEraseMode (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.FIX);
            if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.FIX)
            {
                // MoveToPoint starts a new path at the press; drags and the release extend it with
                // AddPathToPoint.
                _mask.MoveToPoint (x, y, BrushSize);
            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FREE)
            {
                _mask.MoveToPoint (x, y, LASSO_BRUSH_SIZE);
            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH)
            {
                _mask.MoveToPoint (x, y, BrushSize);
            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO)
            {
                // Each click adds a corner joined by a straight segment; a double click closes and
                // fills the polygon.
                if (_polygonStarted)
                    _mask.AddPathToPoint (x, y, LASSO_BRUSH_SIZE);
                else
                    _mask.MoveToPoint (x, y, LASSO_BRUSH_SIZE);
                _polygonStarted = true;
                // With no current event the ?. yields null, which is not 2, so nothing is filled.
                // The second click of a double click still adds its corner before the fill.
                if (NSApplication.SharedApplication.CurrentEvent?.ClickCount == 2)
                {
                    _mask.FillPath ();
                    _polygonStarted = false;
                    NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);
                }
            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FILL)
            {
                // Only the start corner is stored; nothing is drawn until release.
                _rectangleStart = new CGPoint (x, y);
            }

        }

        /// <summary>
        /// LASSO and LASSO_FILL ignore drags: polygon corners come from clicks and the rectangle
        /// from the press and release points.
        /// </summary>
        public override void MouseDragged(CGPoint point)
        {
            if (_mask == null)
            {
                return;
            }

            int x = (int)point.X;
            int y = (int)point.Y;

            if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.FIX)
            {
                _mask.AddPathToPoint (x, y, BrushSize);
            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FREE)
            {
                _mask.AddPathToPoint (x, y, LASSO_BRUSH_SIZE);

            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH)
            {
                _mask.AddPathToPoint (x, y, BrushSize);
            }
        }
        
        /// <summary>
        /// Finishes the stroke or shape and notifies; LASSO posts only on the double click in
        /// MouseDown.
        /// </summary>
        public override void MouseUp(CGPoint point)
        {
            if (_mask == null)
            {
                return;
            }

            int x = (int)point.X;
            int y = (int)point.Y;

            if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.FIX)
            {
                _mask.AddPathToPoint (x, y, BrushSize);
                NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);

            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FREE)
            {
                _mask.AddPathToPoint (x, y, LASSO_BRUSH_SIZE);
                // The freehand outline is closed by filling on release.
                _mask.FillPath();
                NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);
            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH)
            {
                _mask.AddPathToPoint (x, y, BrushSize);
                NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);
            }
            else if (SelectionStyle == PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FILL)
            {
                // The dragged rectangle is traced as an outline and filled.
                int startX = (int)_rectangleStart.X;
                int startY = (int)_rectangleStart.Y;
                _mask.MoveToPoint (startX, startY, LASSO_BRUSH_SIZE);
                // Example: press at (10,20) and release at (50,60) trace (10,20), (50,20),
                // (50,60), (10,60) and back to (10,20).
                _mask.AddPathToPoint (x, startY, LASSO_BRUSH_SIZE);
                _mask.AddPathToPoint (x, y, LASSO_BRUSH_SIZE);
                _mask.AddPathToPoint (startX, y, LASSO_BRUSH_SIZE);
                _mask.AddPathToPoint (startX, startY, LASSO_BRUSH_SIZE);
                _mask.FillPath ();
                NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);
            }

        }

        public override CGImage MaskImage
        {
            get { return _mask.GetImage (); }
        }

        /// <summary>
        /// The setter loads the mask from a grayscale image and notifies observers; both directions
        /// need a mask from SetSize.
        /// </summary>
        public CGImage GrayscaleMaskImage
        {
            get { return _mask.GetGrayscaleImage (); }
            set
            {
                _mask.SetGrayscaleImage (value);
                NSNotificationCenter.DefaultCenter.PostNotificationName (kSelectionModifiedNotification, this);
            }
        }

        /// <summary>
        /// FIX, PICK, ERASE and LASSO get a red 20-point cross in a 50 by 50 image. LASSO_FREE,
        /// LASSO_FILL and BRUSH add a red circle of BrushSize times zoomScale in an image at least
        /// 50 by 50, centred on the hotspot. Example: BrushSize 40 at zoomScale 2 gives an 80 by 80
        /// image with its hotspot at (40,40); any other style keeps the arrow.
        /// </summary>
        public override NSCursor Cursor(CGPoint location, float zoomScale)
        {
            NSCursor cursor = NSCursor.ArrowCursor;
            CGSize size = new CGSize(50.0f, 50.0f);

            switch (SelectionStyle)
            {
                case PERSelectEraseSubpanelViewController.SELECTION_TYPE.FIX:
                case PERSelectEraseSubpanelViewController.SELECTION_TYPE.PICK:
                case PERSelectEraseSubpanelViewController.SELECTION_TYPE.ERASE:
                case PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO:
                    {
                        CGPoint point = new CGPoint(size.Width / 2, size.Height / 2);

                        var image = new NSImage (size);
                        image.LockFocus ();

                        NSBezierPath path = new NSBezierPath ();

                        NSColor.Red.SetStroke ();
                        NSColor.Red.SetFill ();

                        path.MoveTo (new CGPoint(point.X, point.Y + 10));
                        path.LineTo (new CGPoint(point.X, point.Y - 10));
                        path.Stroke ();

                        path.MoveTo (new CGPoint(point.X - 10, point.Y));
                        path.LineTo (new CGPoint(point.X + 10, point.Y));
                        path.Stroke ();

                        image.UnlockFocus ();

                        cursor = new NSCursor (image, new CGPoint(size.Width / 2, size.Height / 2));
                    }
                    break;
                case PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FREE:
                case PERSelectEraseSubpanelViewController.SELECTION_TYPE.LASSO_FILL:
                case PERSelectEraseSubpanelViewController.SELECTION_TYPE.BRUSH:
                    {
                        var cursorSize = new CGSize(BrushSize * zoomScale, BrushSize * zoomScale);

                        NSImage strokeImage;

                        if (cursorSize.Width <= 50)
                        {
                            strokeImage = new NSImage (size);
                        }
                        else
                        {
                            strokeImage = new NSImage (cursorSize);
                        }

                        strokeImage.LockFocus ();
                        var point = new CGPoint (strokeImage.Size.Width / 2, strokeImage.Size.Height / 2);

                        NSBezierPath path = new NSBezierPath ();
                        path.AppendPathWithOvalInRect (new CGRect(point.X - cursorSize.Width / 2, point.Y - cursorSize.Height / 2, cursorSize.Width, cursorSize.Height));
                        NSColor.Red.SetStroke ();
                        NSColor.Red.SetFill ();
                        path.Stroke ();

                        path.MoveTo (new CGPoint(point.X, point.Y + 10));
                        path.LineTo (new CGPoint(point.X, point.Y - 10));
                        path.Stroke ();

                        path.MoveTo (new CGPoint(point.X - 10, point.Y));
                        path.LineTo (new CGPoint(point.X + 10, point.Y));
                        path.Stroke ();

                        strokeImage.UnlockFocus ();

                        cursor = new NSCursor (strokeImage, point);
                    }
                    break;
                default:
                    break;
            }


            return cursor;
        }

        public bool IsSelectionEmpty
        {
            // A missing mask counts as empty.
            get { return _mask == null ? true : _mask.IsMaskEmpty; }
        }

    }

}
