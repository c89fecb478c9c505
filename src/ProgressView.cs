/*
 * Horizontal progress bar: a half-transparent white, layer-backed view with a coloured sublayer
 * whose width follows Progress, read as a percentage.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
[Register("ProgressView")]
public class ProgressView : NSView
{
    private CALayer _progressLayer;

    private int _progress;
    public int Progress
    {
        get
        {
            return _progress;
        }
        set
        {
            _progress = value;
            // Display redraws at once, and DrawRect then resizes the sublayer.
            Display();
        }
    }
    #region Override
    public override bool Hidden
    {
        get
        {
            return base.Hidden;
        }
        set
        {
            // Both hiding and showing reset the bar to empty.
            this.Progress = 0;
            base.Hidden = value;
        }
    }
    #endregion
    #region Constructors

    public ProgressView(IntPtr handle) : base(handle)
    {
        WantsLayer = true;
        Layer.BackgroundColor = NSColor.FromWhite((nfloat)1.0, (nfloat)0.5).CGColor;
        _progressLayer = new CALayer();

        if (PERConstants.sharedObject().brand == PERConstants.Brand.WS)
        {
            _progressLayer.BackgroundColor = NSColor.FromRgba(0.96862745f, 0.5882353f, 0.11764706f, 1.0f).CGColor;
        }
        else
        {
            _progressLayer.BackgroundColor = NSColor.FromRgba(0.3373f, 0.6157f, 0.898f, 1.0f).CGColor;
        }
    }
    #endregion
    #region Public Methods

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();
        // Starts at zero width; the sublayer was made in the constructor, which only nib loading
        // uses.
        _progressLayer.Frame = new CGRect(0f, 0f, 0f, Frame.Size.Height);
        Layer.AddSublayer(this._progressLayer);
    }

    public override void DrawRect(CGRect dirtyRect)
    {
        // Width is Progress percent of the view: 40 on a 300-point view gives 120; values are not
        // clamped, so 150 draws past the edge.
        _progressLayer.Frame = new CGRect(0f, 0f, Frame.Size.Width * (_progress / 100f), Frame.Size.Height);
        base.DrawRect(dirtyRect);
    }
    #endregion
}
}
