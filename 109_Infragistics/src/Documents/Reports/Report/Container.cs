/*
 * Keeps an ordered list of child elements and lays them out in a composition of their own. The Add
 * methods for texts, images, rules, groups, sites, grids and tables append a new child whose
 * parent is this container; every other Add method throws NotSupportedException. CreateArea
 * measures the children at the box's position. When no height is fixed, it shrinks the composition
 * to the content and resets the scene before aligning. GetBounds, Process and Reset walk the
 * children in the same order.
 */
using System;
using System.Collections.Generic;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Band;
using Infragistics.Documents.Reports.Report.Flow;
using Infragistics.Documents.Reports.Report.Grid;
using Infragistics.Documents.Reports.Report.Index;
using Infragistics.Documents.Reports.Report.List;
using Infragistics.Documents.Reports.Report.Projection;
using Infragistics.Documents.Reports.Report.QuickList;
using Infragistics.Documents.Reports.Report.QuickTable;
using Infragistics.Documents.Reports.Report.QuickText;
using Infragistics.Documents.Reports.Report.Table;
using Infragistics.Documents.Reports.Report.Text;
using Infragistics.Documents.Reports.Report.TOC;
using Infragistics.Documents.Reports.Report.Tree;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A box holding other elements, stacked from the top down (or placed, for those added at a position), and
	/// aligned in it by its <see cref="Box.Alignment"/>. Holds texts, images, rules, groups, sites, grids and tables;
	/// the other kinds of content are not supported by this writer.
	/// </summary>
	internal class Container : Box
	{
		#region Members.

		/// <summary>
		/// Placed boxes and flowing elements share this list, and layout, bounds, visiting and
		/// resetting all follow its order.
		/// </summary>
		protected readonly List<Element> _content = new List<Element>();

		#endregion //Members.


		#region Constructors.

		public Container(Report report, object parent) :
			base(report, parent)
		{
		}

		#endregion //Constructors.


		#region Properties.

		/// <summary>
		/// Content.
		/// </summary>
		public System.Collections.IEnumerable Content
		{
			// Returns the list itself, not a copy, so adding while enumerating it throws.
			get { return _content; }
		}

		public override ElementType Type
		{
			get { return ElementType.Group; }
		}

		#endregion //Properties.


		#region Public Methods.

		/// <summary>
		/// Each supported Add creates the child with the same report and this container as parent,
		/// appends it and returns it.
		/// </summary>
		public IText AddText()
		{
			return Add(new Text.Text(_report, this));
		}

		public IImage AddImage(Image image)
		{
			return Add(new ReportImage(_report, this, image));
		}

		public IRule AddRule()
		{
			return Add(new Rule(_report, this));
		}

		public IGroup AddGroup()
		{
			return Add(new Group(_report, this));
		}

		public ISite AddSite()
		{
			return Add(new Site(_report, this));
		}

		public IGrid AddGrid()
		{
			return Add(new Grid.Grid(_report, this));
		}

		public ITable AddTable()
		{
			return Add(new Table.Table(_report, this));
		}

		/// <summary>
		/// The unsupported Add methods throw before creating anything, so the content list is left
		/// unchanged.
		/// </summary>
		public IQuickText AddQuickText(string text)
		{
			throw Unsupported("quick text");
		}

		public IQuickImage AddQuickImage(Image image)
		{
			throw Unsupported("quick image");
		}

		public IQuickList AddQuickList()
		{
			throw Unsupported("quick list");
		}

		public IQuickTable AddQuickTable()
		{
			throw Unsupported("quick table");
		}

		public IMetafile AddMetafile(Metafile metafile)
		{
			throw Unsupported("metafile");
		}

		public IGap AddGap()
		{
			throw Unsupported("gap");
		}

		public IChain AddChain()
		{
			throw Unsupported("chain");
		}

		public IBand AddBand()
		{
			throw Unsupported("band");
		}

		public IFlow AddFlow()
		{
			throw Unsupported("flow");
		}

		public IList AddList()
		{
			throw Unsupported("list");
		}

		public ITree AddTree()
		{
			throw Unsupported("tree");
		}

		public ICanvas AddCanvas()
		{
			throw Unsupported("canvas");
		}

		public IRotator AddRotator()
		{
			throw Unsupported("rotator");
		}

		public IContainer AddContainer(string name)
		{
			throw Unsupported("container");
		}

		public ICondition AddCondition(IContainer container, bool fit)
		{
			throw Unsupported("condition");
		}

		public IStretcher AddStretcher()
		{
			throw Unsupported("stretcher");
		}

		public void AddDummy()
		{
			throw Unsupported("dummy");
		}

		public void AddPageBreak()
		{
			throw Unsupported("page break");
		}

		public ITOC AddTOC()
		{
			throw Unsupported("table of contents");
		}

		public IIndex AddIndex()
		{
			throw Unsupported("index");
		}

		#endregion //Public Methods.


		#region Internal Methods.

		/// <summary>
		/// There is no null or duplicate check, so an element added twice is measured, visited and
		/// reset twice.
		/// </summary>
		protected T Add<T>(T element) where T : Element
		{
			_content.Add(element);
			return element;
		}

		/// <summary>
		/// Marks the box as placed at left, top within the scene before appending it. Box.Measure
		/// then puts it there without advancing ActiveHeight.
		/// </summary>
		protected T AddAt<T>(T box, float left, float top) where T : Box
		{
			box.Place(left, top);
			_content.Add(box);
			return box;
		}

		protected static NotSupportedException Unsupported(string content)
		{
			// For example, "gap" gives "The report writer does not support gap content."
			return new NotSupportedException("The report writer does not support " + content + " content.");
		}

		/// <summary>
		/// The widest content sets the bounds, with borders and paddings added.
		/// </summary>
		public override Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			float min = 0f;
			float max = 0f;
			foreach (Element element in _content)
			{
				Bounds bounds = element.GetBounds(composition, graphics);
				// A placed child starts PlacedLeft from the left edge, so its bounds shift by that
				// amount; flowing children start at zero.
				float offset = element is Box && ((Box)element).Placed ? ((Box)element).PlacedLeft : 0f;
				// Takes the maximum, not the sum, because children stack down. For example, a max
				// of 100 flowing and 80 placed at 50 gives 130; empty content gives 0.
				min = Math.Max(min, bounds.Min + offset);
				max = Math.Max(max, bounds.Max + offset);
			}

			return new Bounds(min + ExtraWidth, max + ExtraWidth);
		}

		protected override Area CreateArea(float left, float top, float width, float availableHeight, IGraphics graphics)
		{
			var composition = new Composition
			{
				Left = left,
				Top = top,
				Width = width,
				Borders = Borders,
				Paddings = Paddings,
			};
			// A fixed height bounds the scene; with an auto height the content may first use all
			// the available height.
			float? height = Height.Resolve(availableHeight);
			composition.Height = height ?? availableHeight;
			composition.ResetScene();

			// Each child adds its area to composition.Content, and a flowing child also raises
			// ActiveHeight.
			MeasureContent(composition, graphics);

			if (height == null)
			{
				// Shrinks the composition to the lowest content plus borders and paddings, then
				// resets the scene again, as was done after the first height was set.
				composition.Height = ContentHeight(composition) + ExtraHeight;
				composition.ResetScene();
			}

			// Aligns only once the final height has been set.
			Composition.AlignHorizontal(composition, Alignment, Layout.Vertical);
			Composition.AlignVertical(composition, Alignment, Layout.Vertical);
			return composition;
		}

		/// <summary>
		/// Lays each element out into the composition, in the order they were added.
		/// </summary>
		internal void MeasureContent(Composition composition, IGraphics graphics)
		{
			foreach (Element element in _content)
			{
				// Each child is measured once in Flush mode, and the MeasureResult it returns is
				// not checked.
				element.Measure(composition, graphics, MeasureMode.Flush);
			}
		}

		/// <summary>
		/// The height the content takes in the scene: the flow's height, or lower if a placed element reaches lower.
		/// </summary>
		internal static float ContentHeight(Composition composition)
		{
			// Starts from the flow height, which only non-placed children raise.
			float height = composition.ActiveHeight;
			foreach (Area area in composition.Content)
			{
				if (area.Floating)
				{
					// The bottom of a floating area is taken relative to the scene top; for
					// example, top 100, height 30 and scene top 20 give 110.
					height = Math.Max(height, area.Top + area.Height - composition.Scene.Top);
				}
			}

			return height;
		}

		public override void Process(Visitor visitor)
		{
			// The visitor sees the container before its children and Exit after all of them, so
			// the visits nest like the tree.
			visitor.Process(this);
			foreach (Element element in _content)
			{
				element.Process(visitor);
			}

			visitor.Exit(this);
		}

		public override void Reset()
		{
			foreach (Element element in _content)
			{
				// Resets the children first, then the box's own state through base.Reset.
				element.Reset();
			}

			base.Reset();
		}

		#endregion //Internal Methods.
	}
}
