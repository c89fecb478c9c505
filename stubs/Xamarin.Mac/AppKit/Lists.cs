// Stand-in for Apple's AppKit framework: the outline view, which keeps the rows of its expanded
// items and asks its delegate for their views and heights, and the collection view, which makes
// one item per arranged object of the array controller it is bound to.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSOutlineViewDelegate : NSObject
	{
		public virtual NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
		public virtual bool SelectionShouldChange (NSOutlineView outlineView) => true;
		public virtual nfloat GetRowHeight (NSOutlineView outlineView, NSObject item) => 17;
		public virtual bool ShouldShowOutlineCell (NSOutlineView outlineView, NSObject item) => true;
	}

	public class NSOutlineViewDataSource : NSObject
	{
		public virtual nint GetChildrenCount (NSOutlineView outlineView, NSObject item) => 0;
		public virtual NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item) => null;
		public virtual bool ItemExpandable (NSOutlineView outlineView, NSObject item) => false;
	}

	public class NSOutlineView : NSControl
	{
		readonly List<NSTableColumn> columns = new List<NSTableColumn> ();
		readonly HashSet<NSObject> expanded = new HashSet<NSObject> ();
		List<NSObject> rows = new List<NSObject> ();
		NSOutlineViewDataSource dataSource;

		public NSOutlineViewDelegate Delegate { get; set; }

		public NSOutlineViewDataSource DataSource {
			get => dataSource;
			set {
				dataSource = value;
				Rows ();
			}
		}

		public NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
		public NSColor BackgroundColor { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		public nfloat IndentationPerLevel { get; set; } = 16;
		public nint ClickedRow { get; private set; } = -1;
		public nint RowCount => rows.Count;
		public override bool IsFlipped => true;

		public void AddColumn (NSTableColumn tableColumn) => columns.Add (tableColumn);

		public NSObject ItemAtRow (nint row) => row >= 0 && row < rows.Count ? rows [(int)row] : null;

		public bool IsItemExpanded (NSObject item) => item != null && expanded.Contains (item);

		/// <summary>
		/// Here and in CollapseItem, only the row list is rebuilt. The row views stay as they were
		/// until ReloadData, unlike AppKit, which shows or hides the children at once.
		/// </summary>
		public void ExpandItem (NSObject item)
		{
			if (item != null && dataSource.ItemExpandable (this, item))
				expanded.Add (item);
			Rows ();
		}

		public void CollapseItem (NSObject item)
		{
			if (item != null)
				expanded.Remove (item);
			Rows ();
		}

		/// <summary>
		/// In this stub this is always an empty rect, unlike AppKit, which gives the frame of the
		/// disclosure triangle for a row whose item can expand.
		/// </summary>
		public virtual CGRect FrameOfOutlineCellAtRow (nint row) => CGRect.Empty;

		void Rows ()
		{
			IEnumerable<NSObject> Children (NSObject parent)
			{
				for (nint i = 0; i < dataSource.GetChildrenCount (this, parent); i++) {
					var child = dataSource.GetChild (this, i, parent);
					yield return child;
					if (IsItemExpanded (child))
						foreach (var grandchild in Children (child))
							yield return grandchild;
				}
			}
			rows = dataSource == null ? new List<NSObject> () : Children (null).ToList ();
		}

		/// <summary>Asks the delegate for every row's view and height and stacks them from the top.</summary>
		public void ReloadData ()
		{
			Rows ();
			foreach (var old in Subviews)
				old.RemoveFromSuperview ();
			nfloat y = 0;
			for (var row = 0; row < rows.Count; row++) {
				FrameOfOutlineCellAtRow (row);
				var view = Delegate?.GetView (this, columns.FirstOrDefault (), rows [row]);
				var height = Delegate?.GetRowHeight (this, rows [row]) ?? 17;
				if (view != null) {
					view.Frame = new CGRect (0, y, Frame.Width, height);
					AddSubview (view);
				}
				y += height;
			}
		}

		/// <summary>A click on a row sets ClickedRow and asks the delegate whether the selection may change.</summary>
		public override void MouseDown (NSEvent theEvent)
		{
			var y = ConvertPointFromView (theEvent.LocationInWindow, null).Y;
			ClickedRow = -1;
			nfloat top = 0;
			for (var row = 0; row < rows.Count && ClickedRow < 0; row++) {
				top += Delegate?.GetRowHeight (this, rows [row]) ?? 17;
				if (y < top)
					ClickedRow = row;
			}
			// The delegate's answer is not used and no row becomes selected, unlike AppKit, which
			// selects the clicked row when the delegate allows it.
			if (ClickedRow >= 0)
				Delegate?.SelectionShouldChange (this);
		}
	}

	public class NSCollectionViewItem : NSViewController
	{
		NSObject representedObject;

		public NSCollectionViewItem (IntPtr handle) : base (handle) { }
		public NSCollectionViewItem (NSCoder coder) : base (coder) { }

		internal (System.Xml.Linq.XDocument, System.Xml.Linq.XElement, NSObject) Template;

		[Export ("representedObject")]
		public NSObject RepresentedObject {
			get => representedObject;
			set {
				WillChangeValue ("representedObject");
				representedObject = value;
				DidChangeValue ("representedObject");
			}
		}
	}

	public class NSCollectionView : NSView
	{
		readonly List<NSCollectionViewItem> items = new List<NSCollectionViewItem> ();
		NSIndexSet selectionIndexes = new NSIndexSet ();
		NSObject content;

		public NSCollectionView (NSCoder coder) : base (coder) { }

		[Outlet]
		public NSCollectionViewItem ItemPrototype { get; internal set; }

		public NSColor[] BackgroundColors { get; set; }
		public CGSize MinItemSize { get; internal set; }

		/// <summary>One copy of the item prototype per object, laid out in a row.</summary>
		[Export ("content")]
		public NSObject Content {
			get => content;
			set {
				content = value;
				foreach (var old in items)
					old.View.RemoveFromSuperview ();
				items.Clear ();
				foreach (var obj in (value as NSArray) ?? new NSArray ()) {
					var item = Nib.Copy (ItemPrototype);
					item.RepresentedObject = obj;
					item.View.Frame = new CGRect (MinItemSize.Width * items.Count, 0, MinItemSize.Width, MinItemSize.Height);
					AddSubview (item.View);
					items.Add (item);
				}
			}
		}

		public NSCollectionViewItem ItemAtIndex (nint index) => items [(int)index];

		/// <summary>Choosing items here chooses them in the bound array controller too.</summary>
		[Export ("selectionIndexes")]
		public NSIndexSet SelectionIndexes {
			get => selectionIndexes;
			set {
				if (value.Equals (selectionIndexes))
					return;
				selectionIndexes = value;
				var (observable, keyPath) = BindingOf ("selectionIndexes");
				if (observable != null && !value.Equals (observable.ValueForKeyPath (new NSString (keyPath))))
					observable.SetValueForKey (value, new NSString (keyPath));
			}
		}
	}

	public class NSArrayController : NSObject
	{
		NSObject content;
		NSIndexSet selectionIndexes = new NSIndexSet ();

		NSObject[] Arranged => (content as NSArray)?.ToArray () ?? new NSObject[0];

		/// <summary>New content clears the selection.</summary>
		public NSObject Content {
			get => content;
			set {
				WillChangeValue ("arrangedObjects");
				content = value;
				DidChangeValue ("arrangedObjects");
				if (selectionIndexes.Count > 0)
					SelectionIndexes = new NSIndexSet ();
			}
		}

		[Export ("arrangedObjects")]
		public NSObject ArrangedObjects => content;

		[Export ("selectionIndexes")]
		public NSIndexSet SelectionIndexes {
			get => selectionIndexes;
			set {
				WillChangeValue ("selectionIndexes");
				selectionIndexes = value ?? new NSIndexSet ();
				DidChangeValue ("selectionIndexes");
			}
		}

		/// <summary>The first chosen index; NSNotFound when nothing is chosen.</summary>
		public nuint SelectionIndex {
			get => selectionIndexes.Count > 0 ? selectionIndexes.Indexes.Min : (nuint)nint.MaxValue;
			set => SelectionIndexes = NSIndexSet.FromIndex ((nint)value);
		}

		public NSObject[] SelectedObjects => selectionIndexes.Indexes.Where (i => i < (nuint)Arranged.Length).Select (i => Arranged [(int)i]).ToArray ();

		/// <summary>Takes the objects out of the selection; the content keeps them.</summary>
		public void RemoveSelectedObjects (NSObject[] objects)
		{
			var kept = new NSIndexSet ();
			foreach (var index in selectionIndexes.Indexes.Where (i => i >= (nuint)Arranged.Length || !objects.Contains (Arranged [(int)i])))
				kept.Indexes.Add (index);
			SelectionIndexes = kept;
		}
	}
}
