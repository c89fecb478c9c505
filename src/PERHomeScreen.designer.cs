using Foundation;

namespace PhotoEraser.Mac
{
    [Register("PERHomeScreen")]
    partial class PERHomeScreen
    {
        [Outlet]
        AppKit.NSButton aboutBtn { get; set; }

        [Outlet]
        AppKit.NSView bottomContentView { get; set; }

        [Outlet]
        AppKit.NSButton helpBtn { get; set; }

        [Outlet]
        HomeMenuButton helpTabBtn { get; set; }

        [Outlet]
        AppKit.NSView helpView { get; set; }

        [Outlet]
        AppKit.NSButton homePageBtn { get; set; }

        [Outlet]
        AppKit.NSButton techSupportBtn { get; set; }

        [Outlet]
        AppKit.NSButton commSupportBtn { get; set; }

        [Outlet]
        AppKit.NSButton openBtn { get; set; }

        [Outlet]
        HomeMenuButton openTabBtn { get; set; }

        [Outlet]
        AppKit.NSButton optionsBtn { get; set; }

        [Outlet]
        AppKit.NSTextField photoEraserTitle { get; set; }

        [Outlet]
        AppKit.NSButton recentFileBtn { get; set; }

        [Outlet]
        HomeMenuButton recentTabBtn { get; set; }

        [Outlet]
        HomeMenuButton tutorialsTabBtn { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (aboutBtn != null)
            {
                aboutBtn.Dispose();
                aboutBtn = null;
            }

            if (bottomContentView != null)
            {
                bottomContentView.Dispose();
                bottomContentView = null;
            }

            if (commSupportBtn != null)
            {
                commSupportBtn.Dispose();
                commSupportBtn = null;
            }

            if (helpBtn != null)
            {
                helpBtn.Dispose();
                helpBtn = null;
            }

            if (helpTabBtn != null)
            {
                helpTabBtn.Dispose();
                helpTabBtn = null;
            }

            if (helpView != null)
            {
                helpView.Dispose();
                helpView = null;
            }

            if (homePageBtn != null)
            {
                homePageBtn.Dispose();
                homePageBtn = null;
            }

            if (openBtn != null)
            {
                openBtn.Dispose();
                openBtn = null;
            }

            if (openTabBtn != null)
            {
                openTabBtn.Dispose();
                openTabBtn = null;
            }

            if (optionsBtn != null)
            {
                optionsBtn.Dispose();
                optionsBtn = null;
            }

            if (photoEraserTitle != null)
            {
                photoEraserTitle.Dispose();
                photoEraserTitle = null;
            }

            if (recentFileBtn != null)
            {
                recentFileBtn.Dispose();
                recentFileBtn = null;
            }

            if (recentTabBtn != null)
            {
                recentTabBtn.Dispose();
                recentTabBtn = null;
            }

            if (techSupportBtn != null)
            {
                techSupportBtn.Dispose();
                techSupportBtn = null;
            }

            if (tutorialsTabBtn != null)
            {
                tutorialsTabBtn.Dispose();
                tutorialsTabBtn = null;
            }
        }
    }
}
