/*
 * Draws an image rotated about the view's center and shrunk so the turned picture stays inside the
 * bounds. It exposes image size times zoom as the intrinsic content size that auto layout uses.
 * Setting Image derives a starting zoom from ParentSize and MinDisplaySize, so ParentSize should
 * be set first. Zoom is clamped to MinZoom..MaxZoom, reported through ZoomChanged and pushed into
 * layout at once. Angle comes from the shared DisplayingImageModel's AngleChanged event and only
 * triggers a redraw.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using CoreGraphics;
using DisplayingImageLib;
namespace PhotoEraser.Mac {
    [Register("ImageDrawingView")]
    public class ImageDrawingView : NSView {
        #region Computed Properties

        /// <summary>
        /// Images smaller than this in either dimension get a starting zoom large enough to cover
        /// it.
        /// </summary>
        public CGSize MinDisplaySize { get; set; } = new CGSize(440, 250);
      
        private CGSize _displaySize;
        private float _maxZoom = 4f;
        private float _minZoom = 0.1f;
        private NSImage _image;
        private CGSize _imageSize;
        private float _zoom;
        private int _angle;
        private CGSize _transformatedImageSize;


        #endregion

        #region Events

        public event EventHandler<float> ZoomChanged = (s, e) => { };
        public event EventHandler<float> MinZoomChanged  = (s, e) => {};
        public event EventHandler<float> MaxZoomChanged  = (s, e) => {};

        #endregion

        #region Constructors

        public ImageDrawingView () {
            Initialize ();
        }
        public ImageDrawingView (IntPtr handle) : base (handle) {
            Initialize ();
        }
        [Export("initWithFrame:")]
        public ImageDrawingView (CGRect frameRect) : base (frameRect) {
            Initialize ();
        }

        void Initialize () {
            DisplayingImageModel.Instance.AngleChanged += (_, angle) =>
            {
                this.Angle = angle;
                this.NeedsDisplay = true;
            };


        }
        #endregion

        #region Initialization

        /// <summary>
        /// Whenever an image is set, the value assigned here is replaced by image size times zoom,
        /// because InvalidateDisplaySize recomputes the field.
        /// </summary>
        private CGSize DisplaySize {
            get => _displaySize;
            set {
                _displaySize = value;
                InvalidateDisplaySize();
            }
        }

        public CGSize ParentSize  { get; set; }

        public override CGSize IntrinsicContentSize {
            get {
                return DisplaySize;
            }
        }

        public override void DrawRect(CGRect dirtyRect) {
            base.DrawRect(dirtyRect);
            DrawImage();
        }
        private void DrawImage() {
            if (Image != null) {
                using (var transform = new NSAffineTransform()) {
                    var currentCanvas = NSGraphicsContext.CurrentContext;
                    currentCanvas.SaveGraphicsState();
                    // Bounding box of the bounds turned by Angle, with degrees converted to
                    // radians for the CoreGraphics rotation.
                    var rotation = CGAffineTransform.MakeRotation(Angle/180f*3.14f);
                    var newBounds = rotation.TransformRect(Bounds);
                 
                
                    // Shrink factor that fits the turned box back inside the bounds: 200x100
                    // bounds at 90 degrees give a 100x200 box, so min(200/100, 100/200) = 0.5; at
                    // 0 degrees it is 1.
                    var scaleFactor = Math.Min(Bounds.Width / newBounds.Width,
                        Bounds.Height / newBounds.Height);
                    // Centers the shrunk rectangle; with 0.5 on 200x100 bounds that gives origin
                    // (50, 25) and size 100x50.
                    var zoomedTransformatedRect = new CGRect(Bounds.Width * (1 - scaleFactor)/2,
                        Bounds.Height * (1 - scaleFactor)/2, Bounds.Width * scaleFactor, Bounds.Height * scaleFactor);

                    // Translate, rotate, translate back makes the drawing pivot on the view's
                    // center; the negated angle has no effect on the bounding box measured above.
                    transform.Translate(Bounds.GetMidX(), Bounds.GetMidY());
                    transform.RotateByDegrees(-Angle);
                  
                    transform.Translate(-Bounds.GetMidX(), -Bounds.GetMidY());
                    transform.Concat();
                    Image.Draw(zoomedTransformatedRect);
                    currentCanvas.RestoreGraphicsState();
                }
               
            }

        }


        #endregion

        #region Computed Properties & Indexers


        public int Angle
        {
            get => _angle;
            set { _angle = value; }
        }

        public float Zoom {
            get => _zoom;
            set {
                // If MinZoom exceeds MaxZoom, the second check runs last, so MaxZoom wins.
                if (value < MinZoom)
                {
                    value = MinZoom;
                }

                if (value > MaxZoom)
                {
                    value = MaxZoom;
                }

                _zoom = value;
                    ZoomChanged(this, value);
                    InvalidateDisplaySize();
            }
        }

        public CGSize ImageSize {
            get => _imageSize;
            set {
                _imageSize = value;
                InvalidateDisplaySize();
            }
        }

        public CGSize TransformatedImageSize
        {
            get
            {
                return _transformatedImageSize;
            }
            set
            {
                _transformatedImageSize = value;
            }
        }

        /// <summary>
        /// A non-null image sets the zoom field directly, so the starting zoom is neither clamped
        /// nor reported through ZoomChanged; assigning null leaves zoom and sizes unchanged.
        /// </summary>
        public NSImage Image {
            get => _image;
            set {
                _image = value;
                if (_image != null) {
                    _zoom = CalculateOriginZoom (_image.Size);
                    _imageSize = _image.Size;
                    DisplaySize = new CGSize (_imageSize.Width * (nfloat)_zoom, _imageSize.Height * (nfloat)_zoom);
                }
            }
        }

        public float MaxZoom
        {
            get => _maxZoom;
            set
            {
                _maxZoom = value;
                MaxZoomChanged(this, value );
            }
        }

        public float MinZoom
        {
            get => _minZoom;
            set
            {
                _minZoom = value;
                MinZoomChanged(this, value );
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Forces layout immediately after announcing the new intrinsic size; with an image set,
        /// this needs a superview or it throws.
        /// </summary>
        private void InvalidateDisplaySize () {
            if (_image != null) {
                _displaySize = new CGSize (_imageSize.Width * (nfloat)_zoom, _imageSize.Height * (nfloat)_zoom);
                    InvalidateIntrinsicContentSize ();
               
                    Superview.LayoutSubtreeIfNeeded();
            }
        }

        /// <summary>
        /// If the image is smaller than MinDisplaySize in either dimension, the larger ratio is
        /// used so both sides reach the minimum: a 220x500 image gives max(440/220, 250/500) = 2.
        /// Otherwise the smaller parent ratio fits the image inside ParentSize: 1000x500 in an
        /// 800x600 parent gives min(0.8, 1.2) = 0.8.
        /// </summary>
        private float CalculateOriginZoom (CGSize imageSize) {
            var parentWidth = ParentSize.Width;
            var parentHeight = ParentSize.Height;
            var imageWidth = imageSize.Width;
            var imageHeight = imageSize.Height;
        

            nfloat heightRatio = 1;

            if (MinDisplaySize.Height > imageHeight || MinDisplaySize.Width > imageWidth)
            {
                heightRatio = MinDisplaySize.Height / imageHeight;
                return (float) Math.Max((double) MinDisplaySize.Width / (double) imageWidth, heightRatio);

            }
            else
            {
                heightRatio = parentHeight / imageHeight;
                return (float)Math.Min((double) parentWidth / (double) imageWidth, heightRatio);


            }

        }

        #endregion
    }
}
