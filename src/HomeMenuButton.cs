/*
 * Both constructors run Initialize, so a view built from a handle or loaded from a nib gets the
 * same inner controller view. Title, IsSelected and isSelectable all read and write through that
 * controller, so the wrapper keeps none of that state itself. The inner view's clicks reach
 * subscribers of this view's Clicked event.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Wrapper view that embeds the HomeMenuInternalButton nib, pinned to all edges, and forwards
	/// title, selection and clicks.
	/// </summary>
	[Register("HomeMenuButton")]
	public class HomeMenuButton : NSView
	{
		/// <summary>
		/// Set once in Initialize, before any property can be used, since every property goes
		/// through it.
		/// </summary>
		HomeMenuInternalButtonController _internalButtonController;

		public HomeMenuButton(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public HomeMenuButton(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		void Initialize()
		{
			_internalButtonController = new HomeMenuInternalButtonController();
			var internalView = _internalButtonController.View;

			AddSubview(internalView);

			// Without this, the autoresizing mask would add constraints that clash with the four
			// edge constraints below.
			internalView.TranslatesAutoresizingMaskIntoConstraints = false;
			// All four constants are 0, so the inner view exactly fills the wrapper at every size.
			AddConstraints(new[] {
				NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, NSLayoutConstraint.DefaultMultiplier, 0),
				NSLayoutConstraint.Create(internalView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, NSLayoutConstraint.DefaultMultiplier, 0),
			});

			// Re-raised with this view as sender, so subscribers see the wrapper.
			_internalButtonController.Clicked += (sender, e) => Clicked?.Invoke(this, e);
		}

		public string Title
		{
			get { return _internalButtonController.Title; }
			set { _internalButtonController.Title = value; }
		}

		public bool IsSelected
		{
			get { return _internalButtonController.IsSelected; }
			set { _internalButtonController.IsSelected = value; }
		}

		public bool isSelectable
		{
			get { return _internalButtonController.isSelectable; }
			set { _internalButtonController.isSelectable = value; }
		}

		/// <summary>
		/// This is null when nothing has subscribed, which is why the handler in Initialize raises
		/// it with ?.
		/// </summary>
		public event EventHandler Clicked;
	}
}
