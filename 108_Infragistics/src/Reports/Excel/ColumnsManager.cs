using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Infragistics.Documents.Excel;
using Infragistics.Shared;
using Infragistics.Reports.Instance;

namespace Infragistics.Reports.Excel
{
	#region ColumnsManager

	/// <summary>
	/// Scans a given <see cref="Report"/> root and generates properly aligned columns.
	/// </summary>
	/// <remarks>
	/// <para class="body">
	///     This algorithm scans all ReportItems in the Report and computes their level of collision.
	///     If two elements are exactly aligned, they belong to the same column.
	///     i.e.
	///         column width one collision: ------------------------ -----------------------
	///     If two elements have different widths but same relative starting points, these form 2 columns/
	///     i.e.
	///         two columns not collision: ------------------------ ------------
	///     If two elements have different widths and points, they form a complex alignment scheme.
	///     This algorithm takes this complex scheme into account by adding the exact number of potentially
	///     intersecting columns, and an outstanding difference.
	/// </para>
	/// </remarks>
	internal class ColumnsManager : ReportVisitorBase
	{
		private const int MaxWidthInChar256Ths = 255 * 256; // 255 is Excel's maximum column width in characters.

		#region Variables

		private readonly Infragistics.Documents.Excel.Workbook _workbook;
		private readonly int _maxColumnWidthInTwips;

		/// <summary>The instance of a List of longs.</summary>
		private readonly List<long> _columnWidths;

		/// <summary>Tolerance for ignoring Layout errors due to rounding/inaccuracies.</summary>
		private readonly long _alignmentTolerance;

		/// <summary>The keep track if rendering is in tabular section children.</summary>
		private bool _inTabular;

		/// <summary>Tabular column widths.</summary>
		private long[] _tabularColumns;

		/// <summary>Tabular location left position.</summary>
		private long _tabularLeft;
		#endregion // Variables

        #region Constructors

		/// <summary>Initializes a new instance of ColumnsManager.</summary>
        internal ColumnsManager(Report report, Infragistics.Documents.Excel.Workbook workbook, long alignmentTolerance) : base(report)
		{
			_workbook = workbook;
			_maxColumnWidthInTwips = (int)Measure.ConvertTo(_workbook.CharacterWidth256thsToPixels(MaxWidthInChar256Ths), Unit.Pixels, Unit.Twips);
			_alignmentTolerance = alignmentTolerance;
			_columnWidths = new List<long>();
		}
        #endregion

        #region Properties
		#region ColumnWidths

		/// <summary>Gets the ColumnWidths.</summary>
		internal List<long> ColumnWidths { get { return _columnWidths; } }
		#endregion ColumnWidths
		#endregion

        #region Methods
		#region VisitEnter
		/// <summary>
		/// VisitEnter Section 
		/// </summary>
		/// <param name="section"></param>
		public override void VisitEnter(SectionBase section)
		{
			DataContract.NotNull(section, "section");

			if (section.Width.Value == 0.0)
				section.Width = this.Report.DesignTimeSettings.DesignSurfaceWidth;
		}

		/// <summary>
		/// VisitEnter Table
		/// </summary>
		/// <param name="table"></param>
		public override void VisitEnter(Table table)
		{
			DataContract.NotNull(table, "table");

			AddNewItem(table);
			_inTabular = true;
			_tabularLeft = (long)table.Left.InTwips;
			_tabularColumns = table.Columns.Select(c => (long)c.Width.InTwips).ToArray();
		}
		#endregion

		#region VisitLeave
		/// <summary>
		/// VisitLeave Section
		/// </summary>
		/// <param name="section"></param>
		public override void VisitLeave(SectionBase section)
		{
			DataContract.NotNull(section, "section");

			long remaining = (long)(section.Width.InTwips - (this.Report.PageSettings.Margin != null ? this.Report.PageSettings.Margin.Left.InTwips : 0) - (this.Report.PageSettings.Margin != null ? this.Report.PageSettings.Margin.Right.InTwips : 0) - this.ColumnWidths.Sum());

			if (remaining > _alignmentTolerance)
				this.ColumnWidths.Add(remaining);
		}

		/// <summary>
		/// VisitLeave Table
		/// </summary>
		/// <param name="table"></param>
		public override void VisitLeave(Table table)
		{
			// A nested table gives the columns back to the table holding it.
			Table enclosing = ExcelTableRenderer.GetEnclosingTable(table);
			_inTabular = enclosing != null;
			_tabularColumns = enclosing != null ? enclosing.Columns.Select(c => (long)c.Width.InTwips).ToArray() : null;
			_tabularLeft = enclosing != null ? (long)enclosing.Left.InTwips : 0;
		}

		/// <summary>
		/// VisitLeave Label
		/// </summary>
		/// <param name="label"></param>
		public override void VisitLeave(Label label)
		{
			AddNewItem(label);
		}

		/// <summary>
		/// VisitLeave Chart
		/// </summary>
		/// <param name="chart"></param>
		public override void VisitLeave(Chart chart)
		{
			AddNewItem(chart);
		}

		/// <summary>
		/// VisitLeave Image
		/// </summary>
		/// <param name="image"></param>
		public override void VisitLeave(Image image)
		{
			AddNewItem(image);
		}
		#endregion

		#region GenerateWidths

		/// <summary>
		/// Begins the visit.
		/// </summary>
		public override void VisitEnter()
		{
			VisitedBase visitorBase = new VisitedBase(this);
			visitorBase.Accept(Report);
		}

		/// <summary>
		/// Generates the column widths.
		/// </summary>
		/// <param name="columns">The columns.</param>
		internal void GenerateWidths(Documents.Excel.WorksheetColumnCollection columns)
		{
			this.VisitEnter();

			// Apply columns.
			short currentColumn = 0;
			for (int i = 0; i < ColumnWidths.Count; i++)
			{
				long width = ColumnWidths[i];

				// WorksheetColumn doesn't have a SetWidthInTwips method, so we either have to make one public on Workbook, or set the width to the max possible for all extra columns.
				// Reset()'ing at the end would be problematic.
				while (width > _maxColumnWidthInTwips)
				{
					ColumnWidths.Insert(i, _maxColumnWidthInTwips);
					ColumnWidths[currentColumn + 1] -= _maxColumnWidthInTwips;
					width -= _maxColumnWidthInTwips;
				}

				int charWidth256th = (int)_workbook.PixelsToCharacterWidth256ths(Measure.ConvertTo(width, Unit.Twips, Unit.Pixels));
				columns[currentColumn].Width = charWidth256th;

				currentColumn++;
			}
		}

		private static long FastAbs(long value)
		{
			if (value < 0)
				return -value;
			return value;
		}

		private void AddNewItem(ReportItem item)
		{
			// Ignore items that are "off" the section for location reasons.
			if (item.Left.Value < 0)
				return;

			ItemColumnKey itemColumnKey = new ItemColumnKey(item);
			if (_inTabular)
				itemColumnKey = GetCellItemData(item);

			if (_columnWidths.Count == 0)
			{
				//1st item in the list.  It should contain a start and an initial width.
				InitializeLayout(itemColumnKey);
				return;
			}

			long widthDifference = 0, remainingWidth = 0, totalWidth = 0;
			int index = 0;
			short colspan = 0; // an overflow isn't likely.
			bool slice = false;

			//Next check if the left position lines up with any of the existing columns
			bool intersects = FindInitialColumn(itemColumnKey, ref widthDifference, ref index, ref slice);
			if (intersects)
			{
				if (slice)
				{
					SliceAt(index, widthDifference);
					index++;
				}

				// Next see if the width of the Report item lines up with the next column in the list
				intersects = FindFinalColumn(itemColumnKey, ref remainingWidth, index, ref slice, ref colspan, ref totalWidth);
				if (intersects)
				{
					if (slice)
					{
						SliceAt(index + colspan - 1, remainingWidth);
					}
				}
				else
				{
					_columnWidths.Add(itemColumnKey.Width - FastAbs(totalWidth));
				}
			}
			else
			{
				_columnWidths.Add(FastAbs(widthDifference));
				_columnWidths.Add(itemColumnKey.Width);
			}
		}

		private ItemColumnKey GetCellItemData(ReportItem item)
		{
			int column = Cell.GetColumn(item);
			int colspan = Cell.GetColumnSpan(item);

			long left = _tabularLeft;
			long width = _tabularColumns[column];

			for (int i = 0; i < column + colspan; i++)
			{
				if (i < column)
					left += _tabularColumns[i];
				else if (i > column)
					width += _tabularColumns[i];
			}

			ItemColumnKey itemColumnKey = new ItemColumnKey(item) { Left = left, Width = width };
			return itemColumnKey;
		}

		// Insert the existing Left to the collection, and add the Width.
		// Don't add the Left if the Report item is the the first element
		private void InitializeLayout(ItemColumnKey itemColumnKey)
		{
			if (itemColumnKey.Left > _alignmentTolerance)
				_columnWidths.Add(itemColumnKey.Left);
			_columnWidths.Add(itemColumnKey.Width);
		}

		// Find the reportitem's Left Alignment in the current set of positions
		// Determine if a new position needs to inserted and exit gracefully
		// Signal when split occurs at an existing set of positions
		// Otherwise allow for search of a new position in a new set of positions
		private bool FindInitialColumn(ItemColumnKey itemColumnKey, ref long positionDifference, ref int index, ref bool slice)
		{
			bool intersects = false;
			slice = false;
			var totalWidth = 0L;

			// Alleviates disproportional layouts due to small miss alignments in the layout between adjacent columns.
			if (itemColumnKey.Left < _alignmentTolerance)
				itemColumnKey.Left = 0;

			foreach (long columnWidth in _columnWidths)
			{
				positionDifference = totalWidth + columnWidth - itemColumnKey.Left;

				//see if the left still lines up with something
				if (positionDifference < _alignmentTolerance && -positionDifference > _alignmentTolerance)
				{
					// Column ends before the item's left edge; move on.
					totalWidth += columnWidth;
					index++;
				}
				else
				{
					if (positionDifference > _alignmentTolerance)
					{
						intersects = true;
						if (positionDifference == columnWidth)
							break;

						slice = true;
						break;
					}
				
					intersects = true;
					index++;
					break;
				}
			}

			return intersects;
		}

		private bool FindFinalColumn(ItemColumnKey itemColumnKey, ref long widthDifference, int index, ref bool slice, ref short colspan, ref long totalWidth)
		{
			bool intersects = false;
			slice = false;

			for (int i = index; i < _columnWidths.Count; i++)
			{
				colspan++;
				long column = _columnWidths[i];

				widthDifference = totalWidth + column - itemColumnKey.Width;

				//see if the left still lines up with something
				if (widthDifference < _alignmentTolerance && -widthDifference > _alignmentTolerance)
				{
					totalWidth += column;
				}
				else
				{
					if (widthDifference > _alignmentTolerance)
					{
						intersects = true;
						slice = true;
						break;
					}

					intersects = true;
					break;
				}
			}

			return intersects;
		}

		private void SliceAt(int index, long newWidth)
		{
			long currentWidth = _columnWidths[index];
			_columnWidths[index] = currentWidth - newWidth;
			_columnWidths.Insert(index + 1, newWidth);
		}
		#endregion
		#endregion // Methods
	}
	#endregion

	#region ItemColumnKey

	internal class ItemColumnKey
	{
		public ItemColumnKey(ReportItem item)
		{
			ItemType = item.GetType();
			Left = (long)item.Left.InTwips;
			Width = (long)item.Width.InTwips;
		}

		internal Type ItemType { get; set; }

		internal long Left { get; set; }

		internal long Width { get; set; }

		/// <summary>Determines whether the specified <see cref="System.Object"/> is equal to this instance.</summary>
		/// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != typeof(ItemColumnKey))
				return false;

			return Equals((ItemColumnKey)obj);
		}

		/// <summary>Determines whether the specified <see cref="ItemColumnKey"/> is equal to this instance.</summary>
		/// <param name="other">The <see cref="ItemColumnKey"/> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="ItemColumnKey"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(ItemColumnKey other)
		{
			if (ReferenceEquals(null, other))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			return Equals(other.ItemType, this.ItemType) && other.Left == this.Left && other.Width == this.Width;
		}

		/// <summary>Returns a hash code for this instance.</summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			int result = (ItemType != null ? ItemType.GetHashCode() : 0);
			result = (result * 397) ^ Left.GetHashCode();
			result = (result * 397) ^ Width.GetHashCode();
			return result;
		}

	}
	#endregion

	#region ColumnData

	internal class ColumnData 
	{
		internal ColumnData(int column, short colspan)
		{
			Column = column;
			ColumnSpan = colspan;
		}


		internal int Column { get; set; }

		internal short ColumnSpan { get; set; }

	}
	#endregion

	#region ConvertToShape

	/// <summary>
	/// Class to control if individual charts will be rendered as a picture during Excel export.  
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Infragistics.Models.Data.Language", "1.0.0.0")]
	public partial class ConvertToShape : Infragistics.Models.Data.DataObject
	{
		/// <summary>
		/// Gets the value of Convert from the data object. 
		/// </summary>
		/// <param name="obj">Data Object that value is going to be. </param>
		/// <returns>Returns obj.ConvertExtensionProperty. </returns>
		public static bool GetConvert(Infragistics.Models.Data.DataObject obj)
		{
			return (bool)ConvertExtensionProperty.GetValue(obj);

		}
		/// <summary>
		/// Sets the value of Convert on the data object. 
		/// </summary>
		/// <param name="obj">Data Object that value is going to be. </param>
		/// <param name="value">boolean value set to ConvertExtensionProperty. </param>
		public static void SetConvert(Infragistics.Models.Data.DataObject obj, bool value)
		{
			ConvertExtensionProperty.SetValue(obj, value);
		}

	}

	public partial class ConvertToShape
	{
		#region Type members

		private static void LoadTypeMembers(Infragistics.Models.Data.DataType type, Infragistics.Models.Data.DataCollection<Infragistics.Models.Data.DataMember> collection)
		{
			collection.Capacity = 1;



			collection.Add(ConvertToShape.ConvertExtensionProperty);
		}
		#endregion


		#region DataObject Members






		/// <summary>
		/// Returns a <see cref="Infragistics.Models.Data.DataType"/> instance for 
		/// the object.
		/// </summary>
		/// <returns>A <see cref="Infragistics.Models.Data.DataType"/> instance.</returns>
		public override Infragistics.Models.Data.DataType GetDataType()
		{
			return ConvertToShape.DataTypeInstance;
		}
		#endregion
	}

	public partial class ConvertToShape
	{
		#region Type registration

		/// <summary>
		/// The type instance.
		/// </summary>
		public static readonly Infragistics.Models.Data.DataType DataTypeInstance = new Infragistics.Models.Data.DataType("Infragistics.Reports.Excel", "ConvertToShape", Infragistics.Models.Data.DataTypeKind.DataObjectValue, typeof(ConvertToShape), typeof(Infragistics.Models.Data.DataObject), null, (t) => { return new ConvertToShape(); }, LoadTypeMembers, null);
		#endregion



		#region Type properties


		/// <summary>
		/// Provides the extension property descriptor for the ConvertToShape.Convert.
		/// </summary>
		public static readonly Infragistics.Models.Data.DataProperty ConvertExtensionProperty = Infragistics.Models.Data.DataProperty.Create(ConvertToShape.DataTypeInstance, "Convert", typeof(bool), false, Infragistics.Models.Data.DataPropertyFlags.AlwaysSetDescriptor | Infragistics.Models.Data.DataPropertyFlags.AlwaysGetDescriptor | Infragistics.Models.Data.DataPropertyFlags.AutoCreateDescriptor);
		#endregion
	}

	#endregion

	#region ExcelChartRenderer

	[Infragistics.Reports.Engine.ItemRenderer(Platform = new[] { "XLS", "XLSX" }, ReportItemType = typeof(Infragistics.Reports.Instance.Chart))]
	class ExcelChartRenderer : Infragistics.Reports.Engine.IReportItemRenderer
	{
		public Infragistics.Reports.Instance.RenderResult BeginRender(Infragistics.Reports.Instance.IRenderableElementRenderer document, Infragistics.Reports.Instance.IRenderableElement element)
		{
			ExcelDocument excelDoc = document as ExcelDocument;
			Infragistics.Reports.Instance.Chart chart = element as Infragistics.Reports.Instance.Chart;

			if (excelDoc == null || chart == null)
				return Infragistics.Reports.Instance.RenderResult.RenderFailed;

			Infragistics.Reports.Controls.IBitmapRenderingService bitmapRenderingService = excelDoc.BitmapRenderingService;
			BitmapSource source = bitmapRenderingService.Render(chart);
			Infragistics.Documents.Excel.WorksheetImage settingImage = Encode(source, bitmapRenderingService);
			if (settingImage == null)
				return Infragistics.Reports.Instance.RenderResult.RenderFailed;

			if (!excelDoc.InTable)
				excelDoc.LayoutManager.AdjustCellPosition(chart);

			if (excelDoc.LayoutManager.CurrentCell.AssociatedMergedCellsRegion != null)
			{
				settingImage.SetBoundsInTwips(excelDoc.ActiveWorksheet, excelDoc.LayoutManager.CurrentCell.AssociatedMergedCellsRegion.GetBoundsInTwips());
				excelDoc.LayoutManager.UnmergeRegion();
			}
			else
				settingImage.SetBoundsInTwips(excelDoc.ActiveWorksheet, excelDoc.LayoutManager.CurrentCell.GetBoundsInTwips());

			settingImage.Fill = ExcelDocument.GetShapeFill(chart.Background);
			settingImage.Outline = null;
			excelDoc.ShapesToAdd.Add(settingImage, new Tuple<int, Action>(chart.ZIndex, null));
			return Infragistics.Reports.Instance.RenderResult.DoNotRender;
		}

		public Infragistics.Reports.Instance.RenderResult EndRender(Infragistics.Reports.Instance.IRenderableElementRenderer document, Infragistics.Reports.Instance.IRenderableElement element)
		{
			return Infragistics.Reports.Instance.RenderResult.DoNotRender;
		}

		static Infragistics.Documents.Excel.WorksheetImage Encode(BitmapSource bitmap, Infragistics.Reports.Controls.IBitmapRenderingService bitmapRenderingService)
		{
			byte[] pngBytes = bitmapRenderingService.RequiresUiThread ? EncodingHelper.Encode(bitmap) : EncodingHelper.EncodeNoUiThread(bitmap);
			System.Drawing.Image image;
			// The stream must stay open for the lifetime of the image.
			var memoryStream = new System.IO.MemoryStream(pngBytes);
			image = System.Drawing.Image.FromStream(memoryStream);
			return new Infragistics.Documents.Excel.WorksheetImage(image);
		}
	}
	#endregion ExcelChartRenderer
}
