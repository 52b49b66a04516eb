using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Guidance.Controls
{
	/// <summary>
	/// Represents a guidance object within the guidance tree view control 
	/// </summary>
	internal class GuidanceObjectTreeViewItem : BindableObject
	{
		/// <summary>
		/// View model node wrapping a guidance object, with tree links kept separately from the
		/// model's own links.
		/// </summary>
		private bool isSelected;

		private bool isExpanded;

		private readonly List<GuidanceObjectTreeViewItem> children;

		private readonly Lazy<ObservableCollection<GuidanceObjectTreeViewItem>>
	  lazyObservableChildren;

		/// <summary>
		/// Initializes a new instance of the <see cref="GuidanceObjectTreeViewItem"/> class. 
		/// </summary>
		/// <param name="guidanceObject">The guidance object. </param>
		public GuidanceObjectTreeViewItem(IGuidanceObject guidanceObject)
		{
			this.GuidanceObject = guidanceObject;
			this.children = new List<GuidanceObjectTreeViewItem>();
			// The sorted observable children are built on first access and never refreshed, so
			// children added afterwards do not appear in Children.
			this.lazyObservableChildren = new Lazy<ObservableCollection<GuidanceObjectTreeViewItem>>(this.CreateSortedChildren);
		}

		/// <summary>
		/// Internal name ID (GUID)
		/// </summary>
		public Guid Id
		{
			get { return this.GuidanceObject.Id; }
		}

		/// <summary>
		/// The name. (of the guidance object).
		/// </summary>
		public string DisplayName
		{
			get { return this.GuidanceObject.Name; }
		}

		/// <summary>
		/// The guidance object (the real model).
		/// </summary>
		public IGuidanceObject GuidanceObject { get; private set; }

		/// <summary>
		/// Gets or sets the parent. 
		/// </summary>
		public GuidanceObjectTreeViewItem Parent { get; set; }

		/// <summary>
		/// Gets the children. 
		/// </summary>
		public ObservableCollection<GuidanceObjectTreeViewItem> Children
		{
			get { return this.lazyObservableChildren.Value; }
		}

		/// <summary>
		///  Is this is selected one? 
		/// </summary>
		public bool IsSelected
		{
			get { return this.isSelected; }
			set
			{
				if (value != this.isSelected)
				{
					this.isSelected = value;
					this.RaisePropertyChanged("IsSelected");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether is expanded.
		/// This object should be expanded when one is expanded
		/// </summary>

		public bool IsExpanded
		{
			get { return this.isExpanded; }
			set
			{
				if (value != this.isExpanded)
				{
					isExpanded = value;
					RaisePropertyChanged("IsExpanded");
					// Expanding a node expands every ancestor in turn so the node becomes visible;
					// collapsing does not propagate.
					if(isExpanded && Parent != null)
						Parent.IsExpanded=true;
				}
			}
		}

		/// <summary>
		/// Is this one selectable
		/// </summary>
		public bool IsSelectable
		{
			get { return this.GuidanceObject.IsSelectable; }
		}

		/// <summary>
		/// Gets a recursed list of children (including this one).
		/// </summary>
		public IEnumerable<GuidanceObjectTreeViewItem> All
		{
			get
			{
				yield return this;
				// Walks the raw child list, so it includes children added after Children was first
				// read.
				foreach (var descendent in this.children)
				{
					foreach (var gramps in descendent.All)
					{
						yield return gramps;
					}
				}
			}
		}

		/// <summary>
		/// Add a child to this node
		/// </summary>
		/// <param name="child">
		/// The child.
		/// </param>
		public void AddChild(GuidanceObjectTreeViewItem child)
		{
			// Sets the parent link as well, so callers do not need to assign Parent separately.
			child.Parent = this;
			this.children.Add(child);
		}

		/// <summary>
		/// Createds the sorted children. 
		/// </summary>
		private ObservableCollection<GuidanceObjectTreeViewItem> CreateSortedChildren()
		{
			return new  ObservableCollection<GuidanceObjectTreeViewItem>(this.children.OrderBy(i => i.DisplayName));
		}
	}
}
