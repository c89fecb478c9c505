using System;

using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
    public partial class PERHomeScreenController : NSViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public PERHomeScreenController(IntPtr handle) : base(handle)
        {
            Initialize();
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public PERHomeScreenController(NSCoder coder) : base(coder)
        {
            Initialize();
        }
        // Call to load from the XIB/NIB file
        public PERHomeScreenController() : base("PERHomeScreen", NSBundle.MainBundle)
        {
            Initialize();
        }
        // Shared initialization code
        void Initialize()
        {
            // Reading base.View loads the nib, and the subviews are attached once here. The
            // overridden View getter is avoided because it would call updateUI before the subviews
            // exist.
            PERHomeScreen view = (PERHomeScreen)base.View;
            view.loadRecentFilesSubview();
            view.loadHelpSubview();

        }
        #endregion

        /// <summary>
        /// Hides the base View property and calls updateUI on every read.
        /// </summary>
        new public PERHomeScreen View
        {
            get
            {
                PERHomeScreen view = (PERHomeScreen)base.View;
                view.updateUI();
                return view;
            }
        }
    }
}
