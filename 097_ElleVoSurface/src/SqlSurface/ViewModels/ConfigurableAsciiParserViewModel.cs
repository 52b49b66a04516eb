/*
 * Drives a live preview for importing XYZ point text files. Each file selection and each change to
 * the preview line count, a separator flag or a column index runs DoUpdate. DoUpdate builds a
 * fresh importer through CreateImporter and refills the bound raw-line, column, header and point
 * collections from it. Because the preview and this view model's importer both come from
 * CreateImporter, they read the file with the same separator and column settings.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Surface.SqlSurface.Models;
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    /// <summary>
    /// A viewmodel to help parse an ascii xyz file.
    /// </summary>
    internal class ConfigurableAsciiParserViewModel : DtmImporterViewModel
    {
        public ConfigurableAsciiParserViewModel()
        {
            RawData = new BindableCollection<string>();
            ColumnHeaders = new BindableCollection<string>();
            ColumnData = new BindableCollection<ColumnData>();
            AvailableColumns = new BindableCollection<int>();
            Points = new BindableCollection<Point3D>();
        }

        protected override string OpenFileTitle
        {
            get { return "Select ASCII XYZ file"; }
        }

        protected override string OpenFileFilter
        {
            get { return "ASCII XYZ Files|*.xyz;*.csv;*.txt;"; }
        }

        public BindableCollection<string> RawData { get; private set; }
        public BindableCollection<string> ColumnHeaders { get; private set; }
        public BindableCollection<ColumnData> ColumnData { get; private set; }
        public BindableCollection<int> AvailableColumns { get; private set; }
        public BindableCollection<Point3D> Points { get; private set; }

        /// <summary>
        /// The NumPreviewLines setter keeps the preview line count between 2 and 20; the minimum of
        /// 2 matches DoUpdate rejecting a single-point preview.
        /// </summary>
        private const int MinNumPreviewLines = 2;
        private const int MaxNumPreviewLines = 20;
        // default to showing 4 lines, otherwise it will show all header lines and min count
        private int numPreviewLines = 4;
        public int NumPreviewLines
        {
            get { return this.numPreviewLines; }
            set
            {
                if (value != this.numPreviewLines)
                {
                    // The equality test runs on the raw value before clamping, so setting 25 while
                    // already at 20 still clamps to 20, raises the notification and reruns
                    // DoUpdate.
                    this.numPreviewLines = MathHelpers.Clamp(value, MinNumPreviewLines, ConfigurableAsciiParserViewModel.MaxNumPreviewLines);
                    this.NotifyOfPropertyChange("NumPreviewLines");
                    this.DoUpdate();
                }
            }
        }

        private bool hasCommaSeparator = true;
        public bool HasCommaSeparator
        {
            get { return this.hasCommaSeparator; }
            set
            {
                if (value != this.hasCommaSeparator)
                {
                    this.hasCommaSeparator = value;
                    this.NotifyOfPropertyChange("HasCommaSeparator");
                    this.DoUpdate();
                }
            }
        }

        private bool hasSpaceSeparator = true;
        public bool HasSpaceSeparator
        {
            get { return this.hasSpaceSeparator; }
            set
            {
                if (value != this.hasSpaceSeparator)
                {
                    this.hasSpaceSeparator = value;
                    this.NotifyOfPropertyChange("HasSpaceSeparator");
                    this.DoUpdate();
                }
            }
        }

        private bool hasTabSeparator;
        public bool HasTabSeparator
        {
            get { return this.hasTabSeparator; }
            set
            {
                if (value != this.hasTabSeparator)
                {
                    this.hasTabSeparator = value;
                    this.NotifyOfPropertyChange("HasTabSeparator");
                    this.DoUpdate();
                }
            }
        }

         /// <summary>
         /// Column indices are 1-based to match the Column N headers and AvailableColumns, so
         /// defaults 1, 2 and 3 take the first three fields as X, Y and Z.
         /// </summary>
         private int xFieldIndex = 1;
        public int XFieldIndex
        {
            get { return xFieldIndex; }
            set
            {
                if (value != xFieldIndex)
                {
                    xFieldIndex = value;
                    NotifyOfPropertyChange("XFieldIndex");
                    this.DoUpdate();
                }

            }
        }

        private int yFieldIndex = 2;
        public int YFieldIndex
        {
            get { return this.yFieldIndex; }
            set
            {
                if (value != this.yFieldIndex)
                {
                    this.yFieldIndex = value;
                    this.NotifyOfPropertyChange("YFieldIndex");
                    this.DoUpdate();
                }

            }
        }

        private int zFieldIndex = 3;
        public int ZFieldIndex
        {
            get { return this.zFieldIndex; }
            set
            {
                if (value != this.zFieldIndex)
                {
                    this.zFieldIndex = value;
                    this.NotifyOfPropertyChange("ZFieldIndex");
                    this.DoUpdate();
                }
            }
        }

        /// <summary>
        /// Set only by DoUpdate, and unlike the other settings it does not start a new preview.
        /// </summary>
        private int estimatedNumPoints;
        public int EstimatedNumPoints
        {
            get { return this.estimatedNumPoints; }
            set
            {
                if(value != estimatedNumPoints)
                {
                    this.estimatedNumPoints = value;
                    this.NotifyOfPropertyChange("EstimatedNumPoints");
                }
            }
        }

        public override void OnFileSelected()
        {
            this.DoUpdate();
        }

        /// <summary>
        /// Separator flags are OR-ed together, so with the defaults the importer splits on comma or
        /// space, and with all three off it gets Separators.None. The 1-based indices are shifted
        /// to 0-based positions, e.g. X=1 becomes 0.
        /// </summary>
        public override IPoint3DImporter CreateImporter()
        {
            var separator = Separators.None;
            if (this.hasCommaSeparator)
                separator |= Separators.Comma;
            if (this.hasSpaceSeparator)
                separator |= Separators.Space;
            if (this.hasTabSeparator)
                separator |= Separators.Tab;

            var importer = new CustomAsciiImporter(this.Filename, separator, false, this.xFieldIndex - 1, this.yFieldIndex - 1, this.zFieldIndex - 1);
            return importer;
        }

        /// <summary>
        /// Rebuilds the whole preview from scratch. Any exception from creating the importer or
        /// reading the previews only sets IsValid false, so the cleared collections may be left
        /// empty or partly filled.
        /// </summary>
        private void DoUpdate()
        {
            try
            {
                this.RawData.Clear();
                this.ColumnData.Clear();
                this.Points.Clear();

                var importer = this.CreateImporter() as CustomAsciiImporter;

                this.RawData.AddRange(importer.RawPreview(this.NumPreviewLines));
                var translated = importer.PreviewColumns(this.NumPreviewLines);
                var numColumns = 0;
                // numColumns ends up as the width of the widest previewed row, so rows of 3, 4 and
                // 3 fields give 4.
                foreach (var value in translated)
                {
                    if (value.Count > numColumns)
                        numColumns = value.Count;

                    this.ColumnData.Add(new ColumnData() { Columns = value });
                }

                // Headers and column choices are rebuilt only when the width changes, so
                // same-width previews keep the existing items; a width of 4 yields Column 1 to
                // Column 4 and choices 1 to 4.
                if (numColumns != this.AvailableColumns.Count)
                {
                    this.AvailableColumns.Clear();
                    this.ColumnHeaders.Clear();
                    for (int i = 0; i < numColumns; i++)
                    {
                        var column = i + 1;
                        this.ColumnHeaders.Add(string.Format("Column {0}", column.ToString()));
                        this.AvailableColumns.Add(column);
                    }
                }

                var points = importer.PreviewData(this.NumPreviewLines).ToList();

                //disallow preview lines = 1 preview  or else it wont upload a dtm
                if (points.Count == 1)
                {
                    // When the preview yields exactly one point, the line count is raised by one
                    // through the setter, which clamps the value and reruns DoUpdate before the
                    // points are fetched again here.
                    this.NumPreviewLines++;
                    points = importer.PreviewData(this.NumPreviewLines).ToList();
                }

                this.Points.AddRange(points);

                // The estimate and grid spacing come from the same importer that produced the
                // preview.
                this.EstimatedNumPoints = importer.EstimatedNumPoints;
                this.GridSpacing = importer.GridSpacing;
                // Valid only with a filename and at least one previewed point.
                this.IsValid = !string.IsNullOrEmpty(this.Filename) && this.Points.Any();


            }
            catch
            {
                this.IsValid = false;
            }
        }
    }
}
