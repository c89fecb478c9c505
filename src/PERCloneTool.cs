/*
 * Implements a clone-stamp brush that copies a soft-edged circular patch of the picture from a
 * source spot onto the spot under the mouse. The first mouse down only records SourceOrigin. Later
 * presses fix a paint origin, and every press or drag derives the matching source point from the
 * offset between those two. It then cuts a masked patch there with ClonnedImage, and clone redraws
 * the whole picture with the patch on top, replacing Image. BrushSize and Feather keep
 * _feathredBrushSize, the side of the copied square, up to date, and Image must be set before any
 * press after the first, since clone and ClonnedImage read its size.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using System.Linq;
using PhotoEditor.Shared;
using SolneVo.Imaging;
using SolneVo.Imaging.ContentAware;
using SolneVo.Imaging.Utils;
using SharedTools.Mac;

namespace PhotoEraser.Mac
{
    /// <summary>
    /// Exposes the class to the Objective-C runtime under this name.
    /// </summary>
    [Register("PERCloneTool")]
    public class PERCloneTool : PERTool
    {
        /// <summary>
        /// The picture being edited; every clone step replaces it with a newly rendered image.
        /// </summary>
        CGImage _image;

        /// <summary>
        /// Point where painting began for the current offset; CGPoint.Empty means no paint origin
        /// yet, and only ResetSource and Reset clear it.
        /// </summary>
        CGPoint _cloneMouseDownOrigin;
        /// <summary>
        /// Side in pixels of the copied square: BrushSize enlarged by Feather percent with integer
        /// division, e.g. BrushSize 40 and Feather 50 give 40 + 40 * 50 / 100 = 60.
        /// </summary>
        int _feathredBrushSize;

        [Export("SourceOrigin")]
        public CGPoint SourceOrigin 
        {
            get 
            {
                return _sourceOrigin;

            }
            // Raises key-value change notifications around the assignment so observers of
            // SourceOrigin see the new value; CGPoint.Empty means no source chosen yet.
            set {
                WillChangeValue ("SourceOrigin");
                _sourceOrigin = value;
                DidChangeValue ("SourceOrigin");
            }
        }
        CGPoint _sourceOrigin;

        int _brushSize;
        public int BrushSize 
        {
            get 
            {
                return _brushSize;
            }
            set 
            {
                _brushSize = value;
                // Recomputed in both setters, so BrushSize and Feather can be assigned in either
                // order.
                _feathredBrushSize = _brushSize + _brushSize * _feather / 100;
            }
        }

        int _feather;
        public int Feather 
        {
            get 
            {
                return _feather;
            }
            set 
            {
                _feather = value;
                _feathredBrushSize = _brushSize + _brushSize * _feather / 100;
            }
        }

        /// <summary>
        /// When true the source-to-destination offset survives across strokes; when false every
        /// press restarts sampling at SourceOrigin.
        /// </summary>
        public bool IsAligned { get; set; }

        public CGImage Image 
        {
            get { return _image; }
            set { _image = value; }
        }

        CGColor FILL_COLOR     = NSColor.White.CGColor;
        CGColor ERASE_COLOR    = NSColor.Black.CGColor;

        /// <summary>
        /// Starts in the cleared state with no source, so the first click picks one.
        /// </summary>
        public PERCloneTool() : base() {
            Reset ();
        }

        public override void Reset()
        {
            // This is the trigger for the Brush part - setting it to PointEmpty
            // will cause the cursor display to not draw any stroke around the
            // point while hovering the mouse.
            SourceOrigin = CGPoint.Empty;
            BrushSize = -1;
            // The Feather setter runs last, so _feathredBrushSize ends as -1 + (-1 * -1) / 100 =
            // -1 whatever was set before.
            Feather = -1;
            IsAligned = true;
            _cloneMouseDownOrigin = CGPoint.Empty;
        }

        /// <summary>
        /// Clears the source and paint origin but keeps brush settings and alignment, so the next
        /// click chooses a new source.
        /// </summary>
        public void ResetSource() 
        {
            SourceOrigin = CGPoint.Empty;
            _cloneMouseDownOrigin = CGPoint.Empty;
        }

        public override void MouseDown(CGPoint point)
        {
            // If this is the first mouse down. Remember the source point in this case.
            // A second mouse down sets the destination point and triggers the fill
            // immediately.
            if (CGPoint.Empty == SourceOrigin)
            {
                SourceOrigin = point;
                return;
            }
            
            // Next the direction of the clone painting is defined. This works in two
            // different ways depending on the aligned flag. When mouse down is used
            // while the cursor is pressed the aligned mechanismus will preserve the
            // direction of the clone painting.
            // Otherwise when mouse down is used the direction will be reset resulting
            // in the same clone pattern every mouse event.
            if (IsAligned) 
            {
                // Only the first paint press after a source is chosen fixes the origin; later
                // presses reuse it and keep the same offset.
                if (_cloneMouseDownOrigin.IsEmpty) 
                {
                    _cloneMouseDownOrigin = point;
                }
            }
            else
            {
                // Reset the mouse down origin
                _cloneMouseDownOrigin = point;
            }

            // The press itself already paints one patch, before any drag.
            clone(point);
        }
        
        public override void MouseDragged(CGPoint point)
        {
            // A drag during the click that only set the source has no paint origin yet.
            if (_cloneMouseDownOrigin.IsEmpty)
                return;
            clone (point);
        }
        
        /// <summary>
        /// Nothing is cleared on release, so in aligned mode the next stroke keeps the earlier
        /// offset.
        /// </summary>
        public override void MouseUp(CGPoint point)
        {

        }


        /// <summary>
        /// Paints one patch centred on point by compositing the full picture and the patch into a
        /// new bitmap, so each mouse event re-renders the whole image.
        /// </summary>
        void clone(CGPoint point) 
        {

            var cloneOrigin = CGPoint.Empty;
            // Example: source (100,100) and paint origin (300,200) give an offset of (-200,-100),
            // so painting at (310,205) copies from (110,105).
            cloneOrigin.X = point.X + (SourceOrigin.X - _cloneMouseDownOrigin.X);
            cloneOrigin.Y = point.Y + (SourceOrigin.Y - _cloneMouseDownOrigin.Y);

            var clonnedImage = ClonnedImage (cloneOrigin);
            // The target rectangle is centred on point and sized by the patch image, not by
            // BrushSize.
            var targetRect = CGRect.FromLTRB (point.X - clonnedImage.Size.Width / 2, point.Y - clonnedImage.Size.Height / 2, point.X + clonnedImage.Size.Width / 2, point.Y + clonnedImage.Size.Height / 2);

            var imageWidth = -1;
            var imageHeight = -1;
            Image.GetSize (ref imageWidth, ref imageHeight);
            var imageContext =  CGBitmapContextExtensions.CreateRgbaBitmapContext (imageWidth, imageHeight);
            var imageRect = CGRect.FromLTRB (0, 0, imageWidth, imageHeight);

            // Drawing the full picture first keeps everything outside the patch unchanged; the
            // patch is then drawn on top.
            imageContext.DrawImage (imageRect, Image);
			imageContext.DrawImage (targetRect, clonnedImage.CGImage);

            Image = imageContext.ToImage ();

        }

        /// <summary>
        /// Returns the clone icon while no source is set; otherwise a brush cursor scaled by
        /// zoomScale, with the stroke at least 50 wide, sized by the larger of the stroke and
        /// feathered diameters. Example: BrushSize 40, Feather 50, zoomScale 1 give stroke 40
        /// raised to 50 and feathered 60, so the cursor is 60 by 60 with its hotspot at (30,30).
        /// </summary>
        public override NSCursor Cursor(CGPoint location, float zoomScale)
        {
            NSCursor cursor = NSCursor.ArrowCursor;
            CGSize size = new CGSize(50,50);

            if (SourceOrigin == CGPoint.Empty)
            {
                CGPoint point = new CGPoint(size.Width / 2, size.Height / 2);

                cursor = new NSCursor (new NSImage(ImageResource.SharedInstance().CLONE_ICON.CGImage, size), point);
            }
            else
            {
                var strokeSize = new CGSize(BrushSize * zoomScale, BrushSize * zoomScale);

                var featheredSize = new CGSize(_feathredBrushSize * zoomScale, _feathredBrushSize * zoomScale);

                CGPoint stokePoint = CGPoint.Empty;
                CGSize cursorSize = CGSize.Empty;


                if (strokeSize.Width <= 50)
                {
                    strokeSize = size;
                }

                // The larger of the scaled feathered size and stroke width decides the cursor image
                // size and hotspot.
                if (featheredSize.Width < strokeSize.Width) 
                {
                    stokePoint = new CGPoint(strokeSize.Width / 2, strokeSize.Height / 2);
                    cursorSize = strokeSize;
                }
                else
                {
                    stokePoint = new CGPoint(featheredSize.Width / 2, featheredSize.Height / 2);
                    cursorSize = featheredSize;
                }



                // Paint the image
                var image = new NSImage(cursorSize);
                image.LockFocus();

                var featheredRect = new CGRect(stokePoint.X - featheredSize.Width / 2, stokePoint.Y - featheredSize.Height / 2, featheredSize.Width, featheredSize.Height);
                var strokeRect = new CGRect(stokePoint.X - strokeSize.Width / 2, stokePoint.Y - strokeSize.Height / 2, strokeSize.Width, strokeSize.Height);

                // Paint the source image
                if (_cloneMouseDownOrigin == CGPoint.Empty)
                {
                    var origin = new CGPoint(featheredRect.X, featheredRect.Y);
                    var sourceImage = new NSImage(SourceCursorImage().CGImage, featheredSize);
                    var sourceRect = CGRect.FromLTRB(0, 0, featheredSize.Width, featheredSize.Height);
                    sourceImage.Draw(origin, sourceRect, NSCompositingOperation.Copy, 1.0f);
                }


                // Paint the stroke arround the cursor
                NSBezierPath strokePath = new NSBezierPath ();
                // A white circle of the stroke size and a black 20-point cross mark the brush and
                // its centre.
                strokePath.AppendPathWithOvalInRect (strokeRect);
                NSColor.White.SetStroke ();
                strokePath.Stroke ();

                // Paint the center cross
                NSBezierPath crossPath = new NSBezierPath ();
                NSColor.Black.SetStroke ();

                crossPath.MoveTo (new CGPoint(stokePoint.X, stokePoint.Y + 10));
                crossPath.LineTo (new CGPoint(stokePoint.X, stokePoint.Y - 10));
                crossPath.Stroke ();

                crossPath.MoveTo (new CGPoint(stokePoint.X - 10, stokePoint.Y));
                crossPath.LineTo (new CGPoint(stokePoint.X + 10, stokePoint.Y));
                crossPath.Stroke ();

                image.UnlockFocus ();

                // Create the cursor from the result
                cursor = new NSCursor (image, stokePoint);
            }


            return cursor;
        }

        /// <summary>
        /// Preview of what the brush would copy at the chosen source.
        /// </summary>
        NSImage SourceCursorImage() 
        {
            return ClonnedImage(SourceOrigin);
        }

        /// <summary>
        /// Shifts sourcePoint by half the patch side so the square is centred on it: point
        /// (100,100) with side 60 gives the rectangle from (70,70) to (130,130). The whole picture
        /// is drawn through the gradient mask into a full-size bitmap, then cropped to that square
        /// by partOfImage.
        /// </summary>
        NSImage ClonnedImage(CGPoint sourcePoint) 
        {
            sourcePoint.X -= _feathredBrushSize / 2;
            sourcePoint.Y -= _feathredBrushSize / 2;

            var sourceRect = CGRect.FromLTRB(sourcePoint.X, sourcePoint.Y, sourcePoint.X + _feathredBrushSize, sourcePoint.Y + _feathredBrushSize);

            var imageWidth = -1;
            var imageHeight = -1;
            Image.GetSize (ref imageWidth, ref imageHeight);
            var imageContext =  CGBitmapContextExtensions.CreateRgbaBitmapContext (imageWidth, imageHeight);
            var imageRect = CGRect.FromLTRB (0, 0, imageWidth, imageHeight);

            // The clip only affects drawing done after it, so it must come before DrawImage.
            imageContext.ClipToMask (imageRect, GradientCursorImage (imageWidth, imageHeight, sourceRect));
            imageContext.DrawImage (imageRect, Image);

            return partOfImage (new NSImage (imageContext.ToImage (), imageRect.Size), sourceRect);
        }

        /// <summary>
        /// Copies targetRect of input into a new image of that rectangle's size, placed at its
        /// origin; a null input gives null.
        /// </summary>
        NSImage partOfImage(NSImage input, CGRect targetRect)
        {
            if (input != null)
            {
                var output = new NSImage (targetRect.Size);
                output.LockFocus ();
                input.Draw (CGPoint.Empty, targetRect, NSCompositingOperation.Copy, 1.0f);
                output.UnlockFocus ();

                return output;
            }

            return null;
        }

        /// <summary>
        /// Builds a full-size mask bitmap left empty outside the ellipse of targetRect. Inside it,
        /// a radial gradient runs from opaque white at innerRadius to transparent at outerRadius,
        /// and DrawsBeforeStartLocation fills the disc inside innerRadius opaque.
        /// </summary>
        CGImage GradientCursorImage(int imageWidth, int imageHeight, CGRect targetRect)
        {
            byte[] bitmapData = null;
            var context = CGBitmapContextExtensions.CreateRgbaBitmapContext (imageWidth, imageHeight, ref bitmapData);

            var opaqueColor = NSColor.FromRgba (1f, 1f, 1f, 1f).CGColor;
            var transparenColor = NSColor.FromRgba (1f, 1f, 1f, 0).CGColor;

            var colors = new CGColor[] {
                opaqueColor,
                transparenColor
            };
            var locations = new nfloat[] 
            {
                0.0f,
                1.0f
            };
            var gradient = new CGGradient (CGColorSpace.CreateDeviceRGB(), colors, locations);

            var center = new CGPoint (targetRect.GetMidX(), targetRect.GetMidY());
            // Example: BrushSize 40 and Feather 50 give radius 20, deltaRadius 10, innerRadius 10
            // and outerRadius 30.001. BrushSize / 2 is integer division before the cast, so 41
            // also gives 20, and the 0.001 keeps the two radii apart when Feather is 0.
            var radius = (nfloat)(BrushSize / 2);
            var deltaRadius = radius * Feather / 100;
            var innerRadius = radius - deltaRadius;
            var outerRadius = radius + deltaRadius + 0.001f;

            context.AddEllipseInRect (targetRect);
            context.Clip ();
            context.DrawRadialGradient (gradient, center, innerRadius, center, outerRadius, CGGradientDrawingOptions.DrawsBeforeStartLocation);

            return context.ToImage ();


        }


    }
}
