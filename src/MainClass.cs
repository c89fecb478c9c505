/*
 * Program entry point: initializes AppKit, then runs the application's main event loop.
 */
using AppKit;

namespace PhotoEraser.Mac {
	static class MainClass
    {
		static void Main (string[] args)
        {
			NSApplication.Init();
			NSApplication.Main (args);
		}
	}
}
