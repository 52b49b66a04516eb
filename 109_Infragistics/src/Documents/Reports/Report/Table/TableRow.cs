/*
 * Lays out a table row: a band of cells placed side by side, with one shared height. Measure is a
 * state machine that keeps its progress in the inherited _state. Each call works out how much
 * space the row needs, gives every cell a width, measures the cells into the composition, and then
 * stretches their areas to the tallest one. When space runs out, it returns BreakBefore or
 * ContentBreak so the caller can call it again later. TableDivider, TableFooter and TableHeader
 * reuse all of this and change only which cell pattern new cells receive and the reported Type.
 * TableRowCollection is a plain list of rows.
 */
using System;
using System.Collections.Generic;

using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report.Table
{
	internal class TableRow : Element, ITableRow
	{
		#region Class Members.
		
		/// <summary>
		/// Returned by MarginsResolved for rows without their own margins, so measuring never
		/// allocates. All such rows share this one instance, so changing it would change every one
		/// of them.
		/// </summary>
		private static VerticalMargins DefaultMargins = new VerticalMargins();

		#endregion //Class Members.


		#region Members.
		
		protected Table _table = null;
		protected Height _height = null;
		protected VerticalMargins _margins = null;
		protected TableCellCollection _cells = null;
		protected bool _keepSolid = false;
		protected bool _keepWithNext = false;

		// Auxiliary.
		protected float _fw;
		/// <summary>
		/// Width left for flexible cells: scene width minus _fw, the summed maximum bounds of
		/// fixed-width cells. It is clamped at 0.
		/// </summary>
		protected float _dw;
		/// <summary>
		/// Summed maximum bounds of cells that are not fixed-width. It is the denominator when _dw
		/// is shared out between them.
		/// </summary>
		protected float _sw;
		/// <summary>
		/// Height given to the cell areas in the last layout, without the row's own margins. Reset
		/// sets it back to 0.
		/// </summary>
		protected float _activeHeight;

		private ITable _parent = null;

		#endregion //Members.


		#region Constructors.

		public TableRow(Report report, Table table) :
			base(report)
		{
			_table = table;
			// Rows start with automatic height, so by default Measure takes the path in which the
			// cells decide the row height.
			_height = AutoHeight.Instance;
			_cells = new TableCellCollection();
		}

		#endregion //Constructors.


		#region Properties.

		#region ActiveHeight

		public float ActiveHeight
		{
			get
			{
				return _activeHeight;
			}
		}

		#endregion //ActiveHeight

		#region Cells
		public TableCellCollection Cells
		{
			get
			{
				return _cells;
			}
		}
		#endregion //Cells

		#region Height
		public Height Height
		{
			get
			{
				return _height;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_height = value;
			}
		}
		#endregion //Height

		#region KeepSolid
		public bool KeepSolid
		{
			get
			{
				return _keepSolid;
			}
			set
			{
				_keepSolid = value;
			}
		}
		#endregion //KeepSolid

		#region KeepWithNext
		public bool KeepWithNext
		{
			get
			{
				return _keepWithNext;
			}
			set
			{
				_keepWithNext = value;
			}
		}
		#endregion //KeepWithNext

		#region Parent
		public ITable Parent
		{
			get
			{
				return _parent;
			}
		}
		#endregion //Parent

		#region Margins
		public VerticalMargins Margins
		{
			get
			{
				if (_margins == null)
				{
					_margins = new VerticalMargins();
				}

				return _margins;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_margins = value;
			}
		}

		/// <summary>
		/// Same value as Margins when margins are set, but it returns the shared default instead of
		/// creating one. Measure reads only this form.
		/// </summary>
		internal VerticalMargins MarginsResolved
		{
			get
			{
				if (_margins == null)
				{
					return DefaultMargins;
				}

				return _margins;
			}
		}
		#endregion //Margins

		#region Table
		public Table Table
		{
			get
			{
				return _table;
			}
		}
		#endregion // Table

		#endregion //Properties.


		#region Public Methods.

		/// <summary>
		/// The pattern is applied before the cell joins _cells and gets its parent. The virtual
		/// ApplyPattern decides which section's cell pattern is used.
		/// </summary>
		public ITableCell AddCell()
		{
			TableCell cell = new TableCell(_report, this);
			ApplyPattern(cell);
			_cells.Add(cell);
			cell.InitializeParent(this);
			return cell;
		}

		#region InitializeParent
		public void InitializeParent(ITable parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			_parent = parent;
		}
		#endregion //InitializeParent

		#region Stretch
		/// <summary>
		/// Extends this row's cell areas down to the bottom of the composition's scene and realigns
		/// their content. It relies on those areas being the last _cells.Count entries in
		/// composition.Content.
		/// </summary>
		public void Stretch(Composition composition)
		{
			float bottom = composition.Scene.Top + composition.Scene.Height;
			int start = composition.Content.Count - _cells.Count;

			Infragistics.Documents.Reports.Report.Projection.Area area;
			Composition cellComposition;
			foreach (TableCell cell in _cells)
			{
				area = composition.Content[start];
				// For example, with a scene top of 100 and a height of 200, bottom is 300, so an
				// area whose Top is 250 gets a height of 50.
				area.Height = bottom - area.Top;

				if (area is Composition)
				{
	                area.ResetScene();
					cellComposition = (Composition)area;
					Composition.AlignHorizontal(cellComposition, cell.AlignmentResolved, Layout.Vertical);
					Composition.AlignVertical(cellComposition, cell.AlignmentResolved, Layout.Vertical);
				}

				++start;
			}
		}
		#endregion //Stretch


		#endregion //Public Methods.


		#region Internal Methods.

		#region ApplyPattern
		/// <summary>
		/// Does nothing when the table has no Pattern. Subclasses override this to pick their own
		/// section's cell pattern.
		/// </summary>
		protected virtual void ApplyPattern(ITableCell cell)
		{
			if (_table.Pattern != null)
			{
				_table.Pattern.Row.Cell.Apply(cell);
			}
		}
		#endregion // ApplyPattern

		#region GetBounds
		/// <summary>
		/// Cells sit side by side, so the row's minimum and maximum widths are the sums of the
		/// cells' minimum and maximum widths.
		/// </summary>
		public override Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			float min = 0f;
			float max = 0f;
			Bounds bounds;
			foreach (TableCell cell in _cells)
			{
				bounds = cell.GetBounds(composition, graphics);
				min += bounds.Min;
				max += bounds.Max;
			}

			return new Bounds(min, max);
		}
        #endregion //GetBounds

        #region Measure
		/// <summary>
		/// Returns Ok when the row is placed, BreakBefore when it must move before anything is
		/// kept, and ContentBreak when it was placed only in part. After a break, _state is
		/// FreshBreak, so the next call retries.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			float height = 0f;

			// Auto leaves height at 0. For Relative, a residual height of 500 with margins of 5
			// and 5 and a value of 50 gives 490 * 50 / 100 = 245, before any constraint is
			// applied.
			switch (_height.Type)
			{
				case HeightType.Fixed:
					height = ((FixedHeight)_height).Value;
					break;
				case HeightType.Relative:
					RelativeHeight relativeHeight = (RelativeHeight)_height;
					height = composition.ResidualHeight - MarginsResolved.Top - MarginsResolved.Bottom;
					height *= relativeHeight.Value / 100;
					
					if (relativeHeight.Constraint != null)
					{
						height = relativeHeight.Constraint.Apply(height);
					}

					break;
				case HeightType.Max:
					height = composition.ResidualHeight - MarginsResolved.Top - MarginsResolved.Bottom;
					break;
			}

			// A residual height smaller than the margins would give a negative height, so it is
			// clamped at 0.
			if (height < 0)
			{
				height = 0;
			}

			// Each state either sets the next state and breaks out of the switch, or returns. End
			// returns Ok, so further calls on a finished row report Ok until Reset.
			while (true)
			{
				switch (_state)
				{
				    case MeasureState.End: return MeasureResult.Ok;
					case MeasureState.Start:
						_freshBreak = false;
						switch (mode)
						{
							case MeasureMode.Normal: _state = MeasureState.CheckOffset; break;
							case MeasureMode.Flush:
							case MeasureMode.MasterFlush: _state = MeasureState.Create; break;
						} break;
					// Marks this attempt as one that follows a break. Layout uses the mark to stop
					// a KeepSolid row from breaking again and to force output when a second break
					// occurs.
					case MeasureState.FreshBreak:
						_freshBreak = true;
						switch (mode)
						{
							case MeasureMode.Normal: _state = MeasureState.CheckOffset; break;
							case MeasureMode.Flush:
							case MeasureMode.MasterFlush: _state = MeasureState.Create; break;
						} break;
					case MeasureState.CheckOffset:
						float space = MarginsResolved.Top + MarginsResolved.Bottom;
						if (_height.Type != HeightType.Auto)
						{
							space += height;
						}

						// For example, margins of 4 and 4 with a fixed height of 30 need 38. With
						// a residual height of 30, the row breaks before anything is added.
						if (composition.ResidualHeight < space)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}

						_state = MeasureState.Create; break;
					case MeasureState.Create:
						// SaveScene is paired with a RestoreScene on every path out of Layout and
						// Flush. Cells are therefore placed in a scene moved down past the content
						// already placed and the row's top margin.
						composition.SaveScene();
						composition.Scene.Top += composition.ActiveHeight + MarginsResolved.Top;
						composition.Scene.Height = composition.ResidualHeight - MarginsResolved.Top - MarginsResolved.Bottom;

						_fw = 0f;
						_sw = 0f;
						foreach (TableCell cell in _cells)
						{
							switch (cell.Width.Type)
							{
								case WidthType.Fixed: _fw += cell.GetBounds(composition, graphics).Max; break;
								case WidthType.Relative:
								case WidthType.Max:
								case WidthType.Auto: _sw += cell.GetBounds(composition, graphics).Max; break;
							}
						}

						// For example, a scene width of 400 with one fixed cell of 100 leaves 300
						// for the flexible cells.
						_dw = composition.Scene.Width - _fw;

						if (_dw < 0)
						{
							_dw = 0;
						}

						// Only an auto-height row in Normal mode lets the cells decide the height
						// and allows them to break. Fixed, relative and max heights, and flush
						// modes, go straight to Flush.
						if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
						{
							_state = MeasureState.Layout;
						}
						else
						{
							_state = MeasureState.Flush;
						}
						break;
					case MeasureState.Layout:
						int oldCount = composition.Content.Count;

						bool measureBreak = false;
						bool contentBreak = false;
						float mh = 0;
						bool empty = true;
						int index = 0;
						int count = _cells.Count;

						while (!measureBreak && index < count)
						{
							TableCell cell = _cells[index];

							if (!cell.Measured)
							{
								switch (cell.Width.Type)
								{
									case WidthType.Fixed:
										cell.ActiveWidth = ((FixedWidth)cell.Width).Value; break;
									case WidthType.Relative:
									case WidthType.Max:
									case WidthType.Auto:
										// Continuing the example, with flexible maximum bounds of
										// 60 and 140 (_sw = 200), the first cell gets 60 * 300 /
										// 200 = 90, minus its left and right margins.
										if (_sw > 0)
										{
											cell.ActiveWidth = cell.GetBounds(composition, graphics).Max * _dw / _sw - cell.MarginsResolved.Left - cell.MarginsResolved.Right;
										} break;
								}

								MeasureResult result = cell.Measure(composition, graphics, MeasureMode.Normal);
								switch (result)
								{
									case MeasureResult.BreakBefore: measureBreak = true; break;
									case MeasureResult.ContentBreak: contentBreak = true; break;
								}

								if (!measureBreak)
								{
									// The last content area is taken to be the one this cell just
									// added. Its height feeds mh, the tallest non-empty cell.
									Projection.Area area = composition.Content[composition.Content.Count - 1];

									if (!area.Empty)
									{
										float ah = area.Height;

										if (mh < ah)
										{
											mh = ah;
										}

										empty = false;
									}
								}
							}
							else
							{
								// A cell that was already measured adds nothing itself, so an
								// empty area with its width, borders and styling keeps the row's
								// columns in place.
								Projection.Area area = new Projection.Area();
								area.Left = composition.Scene.Left + cell.MarginsResolved.Left;
								area.Top = composition.Scene.Top;
								area.Width = cell.ActiveWidth;
								area.Borders = cell.BordersResolved;

								if (cell.MarginsResolved.Left > 0 || cell.MarginsResolved.Right > 0)
								{
									area.Margins = new Margins(cell.MarginsResolved.Left, cell.MarginsResolved.Right, 0, 0);
								}

								area.Paddings = cell.Paddings;
								area.Background = cell.Background;

								composition.Content.Add(area);
								area.Parent = composition;
							}

							// Moves the scene right past this cell and its margins so the next
							// cell starts at its left edge.
							composition.Scene.Left += cell.ActiveWidth + cell.MarginsResolved.Left + cell.MarginsResolved.Right;
							++index;
						}

						// A KeepSolid row that was not already placed after a break turns a
						// partial cell into a full break, so the row is not split across breaks.
						if (!_freshBreak && _keepSolid)
						{
							if (contentBreak)
							{
								measureBreak = true;
							}
						}

						if (measureBreak)
						{
							// The flag is kept in a local so the decision below uses its value
							// from before Reset.
							bool freshBreak = _freshBreak;
							Reset();
							composition.Content.RemoveRange(oldCount, composition.Content.Count - oldCount);
							composition.RestoreScene();

							// The first break discards the added areas and asks the caller to
							// retry. If the row already came after a break, breaking again would
							// not help, so the scene is set up again and Flush forces the row out.
							if (!freshBreak)
							{
								_state = MeasureState.FreshBreak;
								return MeasureResult.BreakBefore;
							}

							composition.SaveScene();
							composition.Scene.Top += composition.ActiveHeight + MarginsResolved.Top;
							composition.Scene.Height = composition.ResidualHeight - MarginsResolved.Top - MarginsResolved.Bottom;
							_state = MeasureState.Flush;
						}
						else
						{
							if (empty)
							{
								composition.Content.RemoveRange(oldCount, composition.Content.Count - oldCount);
							}
							else
							{
								// The k-th new area is paired with the k-th cell, which holds when
								// each cell added exactly one area. Every area is set to the
								// tallest height so the cells line up.
								index = oldCount;
								count = composition.Content.Count;

								while (index < count)
								{
									TableCell cell = _cells[index - oldCount];
									Projection.Area area = composition.Content[index];
									area.Height = mh;

									if (area is Composition)
									{
										area.ResetScene();
										Composition cellComposition = (Composition)area;
										Composition.AlignHorizontal(cellComposition, cell.AlignmentResolved, Layout.Vertical);
										Composition.AlignVertical(cellComposition, cell.AlignmentResolved, Layout.Vertical);
									}

									++index;
								}

								// The composition's used height grows by the row height plus the
								// row's top and bottom margins.
								composition.ActiveHeight += mh + MarginsResolved.Top + MarginsResolved.Bottom;
							}

							_activeHeight = mh;
							composition.RestoreScene();

							// Some cell was cut, so the row is kept as placed, and the next call
							// resumes from FreshBreak.
							if (contentBreak)
							{
								_state = MeasureState.FreshBreak;
								return MeasureResult.ContentBreak;
							}

							_state = MeasureState.End;
						} break;
					// Places every cell without allowing a break, then sizes the row. This state
					// is used for fixed, relative and max heights, flush modes, or after a second
					// break.
					case MeasureState.Flush:
						oldCount = composition.Content.Count;
						mh = 0;
						empty = true;
						index = 0;
						count = _cells.Count;

						for (; index < count; ++index)
						{
							TableCell cell = _cells[index];

							bool added = true;

							if (!cell.Measured)
							{
								switch (cell.Width.Type)
								{
									case WidthType.Fixed:
										cell.ActiveWidth = ((FixedWidth)cell.Width).Value; break;
									case WidthType.Relative:
									case WidthType.Max:
									case WidthType.Auto:
										if (_sw > 0)
										{
											cell.ActiveWidth = cell.GetBounds(composition, graphics).Max * _dw / _sw - cell.MarginsResolved.Left - cell.MarginsResolved.Right;
										} break;
								}

								int oldCount2 = composition.Content.Count;
								// MasterFlush measuring is used and its result is ignored. Whether
								// the cell added an area is judged by the change in the content
								// count instead.
								MeasureResult result = cell.Measure(composition, graphics, MeasureMode.MasterFlush);
								int newCount = composition.Content.Count;

								// A cell that added an area needs no placeholder, even if that
								// area is empty. A cell that added nothing gets the empty
								// placeholder below.
								if (oldCount2 < newCount)
								{
									Projection.Area area = composition.Content[composition.Content.Count - 1];

									if (!area.Empty)
									{
										float ah = area.Height;

										if (mh < ah)
										{
											mh = ah;
										}

										empty = false;
									}

									added = false;
								}
							}

							if (added)
							{
								Projection.Area area = new Projection.Area();
								area.Left = composition.Scene.Left + cell.MarginsResolved.Left;
								area.Top = composition.Scene.Top;
								area.Width = cell.ActiveWidth;
								area.Borders = cell.BordersResolved;

								if (cell.MarginsResolved.Left > 0 || cell.MarginsResolved.Right > 0)
								{
									area.Margins = new Margins(cell.MarginsResolved.Left, cell.MarginsResolved.Right, 0, 0);
								}

								area.Paddings = cell.Paddings;
								area.Background = cell.Background;

								composition.Content.Add(area);
								area.Parent = composition;
							}

							composition.Scene.Left += cell.ActiveWidth + cell.MarginsResolved.Left + cell.MarginsResolved.Right;
						}

						if (empty)
						{
							composition.Content.RemoveRange(oldCount, composition.Content.Count - oldCount);
						}
						else
						{
							// For a non-auto height, the computed height replaces the tallest
							// cell, so every cell area gets exactly that height.
							if (_height.Type != HeightType.Auto)
							{
								mh = height;
							}
							
							index = oldCount;
							count = composition.Content.Count;

							while (index < count)
							{
								TableCell cell = _cells[index - oldCount];
								Projection.Area area = composition.Content[index];
								area.Height = mh;

								if (area is Composition)
								{
									area.ResetScene();
									Composition cellComposition = (Composition)area;
									Composition.AlignHorizontal(cellComposition, cell.AlignmentResolved, Layout.Vertical);
									Composition.AlignVertical(cellComposition, cell.AlignmentResolved, Layout.Vertical);
								}

								++index;
							}

							composition.ActiveHeight += mh + MarginsResolved.Top + MarginsResolved.Bottom;
						}

						_activeHeight = mh;
						composition.RestoreScene();
						_state = MeasureState.End; break;
				}
			}
        }
        #endregion //Measure

        #region Process
		/// <summary>
		/// Visits the row before its cells and exits after them, so a visitor sees the row's cells
		/// nested between its Process and Exit calls.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);

			foreach (TableCell cell in _cells)
			{
				cell.Process(visitor);
			}

			visitor.Exit(this);
		}
		#endregion //Process

		#region Reset
		/// <summary>
		/// Cells are reset first, then the row's height, then the inherited state through
		/// base.Reset.
		/// </summary>
		public override void Reset()
		{
			foreach (TableCell cell in _cells)
			{
				cell.Reset();
			}

			_activeHeight = 0;

			base.Reset();
		}
		#endregion //Reset

		#endregion //Internal Methods.


		#region Overrides.

		#region Type
		public override ElementType Type
		{
			get
			{
				return ElementType.TableRow;
			}
		}
		#endregion //Type

		#endregion //Overrides.
	}

	/// <summary>
	/// A row used as the table's divider. New cells take the divider pattern's cell settings, and
	/// Inner is a flag stored for TableDividerPattern.Apply to set.
	/// </summary>
	internal class TableDivider : TableRow, ITableDivider
	{
		#region Members.
		
		private bool _inner = false;

		#endregion //Members.


		#region Constructors.

		public TableDivider(Report report, Table table) :
			base(report, table)
		{
		}

		#endregion //Constructors.


		#region Properties.

		#region Inner
		public bool Inner
		{
			get
			{
				return _inner;
			}
			set
			{
				_inner = value;
			}
		}
		#endregion //Inner

		#endregion //Properties.


		#region Overrides.

		#region ApplyPattern
		/// <summary>
		/// Uses the divider pattern's cell settings instead of the row pattern's. It does nothing
		/// when the table has no Pattern.
		/// </summary>
		protected override void ApplyPattern(ITableCell cell)
		{
			if (_table.Pattern != null)
			{
				_table.Pattern.Divider.Cell.Apply(cell);
			}
		}
		#endregion // ApplyPattern

		#region Process
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);

			foreach (TableCell cell in _cells)
			{
				cell.Process(visitor);
			}

			visitor.Exit(this);
		}
		#endregion //Process

		#region Type
		public override ElementType Type
		{
			get
			{
				return ElementType.TableDivider;
			}
		}
		#endregion //Type

		#endregion //Overrides.
	}

	/// <summary>
	/// A row used as the table's footer. Repeat is stored here, and new cells take the footer
	/// pattern's cell settings.
	/// </summary>
	internal class TableFooter : TableRow, ITableFooter
	{
		#region Members.
		
		private bool _repeat = false;

		#endregion //Members.


		#region Constructors.

		public TableFooter(Report report, Table table) :
			base(report, table)
		{
		}

		#endregion //Constructors.


		#region Properties.

		#region Repeat
		public bool Repeat
		{
			get
			{
				return _repeat;
			}
			set
			{
				_repeat = value;
			}
		}
		#endregion //Repeat

		#endregion //Properties.


		#region Overrides.

		#region ApplyPattern
		/// <summary>
		/// Uses the footer pattern's cell settings for each cell added through AddCell.
		/// </summary>
		protected override void ApplyPattern(ITableCell cell)
		{
			if (_table.Pattern != null)
			{
				_table.Pattern.Footer.Cell.Apply(cell);
			}
		}
		#endregion // ApplyPattern

		#region Process
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);

			foreach (TableCell cell in _cells)
			{
				cell.Process(visitor);
			}

			visitor.Exit(this);
		}
		#endregion //Process

		#region Type
		public override ElementType Type
		{
			get
			{
				return ElementType.TableFooter;
			}
		}
		#endregion //Type

		#endregion //Overrides.
	}

	/// <summary>
	/// A row used as the table's header. Repeat is stored here, and new cells take the header
	/// pattern's cell settings.
	/// </summary>
	internal class TableHeader : TableRow, ITableHeader
	{
		#region Members.
		
		private bool _repeat = false;

		#endregion //Members.


		#region Constructors.

		public TableHeader(Report report, Table table) :
			base(report, table)
		{
		}

		#endregion //Constructors.


		#region Properties.

		#region Repeat
		public bool Repeat
		{
			get
			{
				return _repeat;
			}
			set
			{
				_repeat = value;
			}
		}
		#endregion //Repeat

		#endregion //Properties.


		#region Overrides.

		#region ApplyPattern
		/// <summary>
		/// Uses the header pattern's cell settings for each cell added through AddCell.
		/// </summary>
		protected override void ApplyPattern(ITableCell cell)
		{
			if (_table.Pattern != null)
			{
				_table.Pattern.Header.Cell.Apply(cell);
			}
		}
		#endregion // ApplyPattern

		#region Process
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);

			foreach (TableCell cell in _cells)
			{
				cell.Process(visitor);
			}

			visitor.Exit(this);
		}
		#endregion //Process

		#region Type
		public override ElementType Type
		{
			get
			{
				return ElementType.TableHeader;
			}
		}
		#endregion //Type

		#endregion //Overrides.
	}

	/// <summary>
	/// Holds rows of any of these kinds, since each derives from TableRow.
	/// </summary>
	internal class TableRowCollection : List<TableRow>
	{
		#region Constructors.

		public TableRowCollection()
		{
		}

		#endregion //Constructors.
	}
}
