/*
 * Turns the project's geodetic configuration into report pages. The builder is exported for
 * composition and builds one page whose items come from ToReportTables. That method reads the
 * working projected CRS, its source geographic CRS, the GNSS geographic CRS and the
 * GNSS-to-working transformation, in that order, and yields a titled sequence of tables. Every
 * item is produced lazily by iterators, so nothing is read from the geodesy singleton until the
 * page's items are enumerated.
 */
using ElleVo.Common.Reports;
using ElleVo.Geodetics.Models;
using ElleVo.Geodetics.Reports.Data;
using ElleVo.ReportBuilder;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Geodetics.Reports
{
    /// <summary>
    /// Exported under IReportBuilder so a composition container can discover this builder without a
    /// direct reference to it.
    /// </summary>
    [Export(typeof(IReportBuilder))]
    class GeodesyReportBuilder : IReportBuilder
    {
        #region Implementation of IReportBuilder

        public string Name => "Geodetics Configuration";

        public string Description => "Project Geodetic Parameters";

        public int Priority => 10;

        /// <summary>
        /// As an iterator this runs only when enumerated; ProjectGeodeticParameters.Create is then
        /// called once and a single page is yielded.
        /// </summary>
        public IEnumerable<PageDefinition> BuildPages()
        {
            var parameters = ProjectGeodeticParameters.Create(Geodesy.Instance);

            yield return new PageDefinition
            {
                ReportItems = parameters.ToReportTables()
            };
        }
        #endregion
    }

    public static class ReportExtensions
    {
        /// <summary>
        /// Yields one two-cell row per parameter, name then value, in list order and with no header
        /// row; an empty list yields no rows.
        /// </summary>
        public static IEnumerable<RowDefinition> ToRowDefinitions(this Projected2DCrs project2DCrs)
        {
            foreach(var param in project2DCrs.Parameters)
            {
                var rowDef = new RowDefinition();
                rowDef.SimpleRowData = new string[] { param.Name, param.Value };
                yield return rowDef;
            }
        }

        /// <summary>
        /// Yields items in a fixed order: the section title, then the projection's header, summary
        /// and parameter table, then the same three for the local geographic CRS. The GNSS tables
        /// follow only when their code differs, and the transformation tables only when operations
        /// exist. Because this is an iterator, a consumer that stops early never reaches the later
        /// tables.
        /// </summary>
        public static IEnumerable<ReportItem> ToReportTables(this ProjectGeodeticParameters parameters, int fontSize = 8)
        {
            // Shared by every column-heading row and operation row below, so they all render bold
            // and centred on a light grey background.
            Style subHeaderStyle = new Style
            {
                ContentAlignment = Alignment.MiddleCenter,
                BackgroundColor = System.Windows.Media.Color.FromRgb(240, 240, 240),
                TextColor = System.Windows.Media.Colors.Black,
                IsItalic = false,
                IsBold = true
            };

            yield return new SectionTitle { Title = "Geodetics Configuration" };

            // Local Geodetics

            // Projected 2D CRS
            yield return new BasicTableDefinition
            {
                Border = TableBorderType.All,
                KeepWithNext = true,
                ColumnDefinitions = new int[] { 100 },
                FontSize = fontSize,
                Header = new[] { $"Local Map Projection: {parameters.WorkingProjected2DCrs.Name}" +
                    $"       EPSG: {parameters.WorkingProjected2DCrs.Code}" },
            };

            // A one-column, one-row table with multiline cells holds the full summary text.
            yield return new BasicTableDefinition
            {
                KeepWithNext = true,
                ColumnDefinitions = new int[] { 100 },
                FontSize = fontSize,
                DefaultCellStyle = new Style { IsMultiline = true },
                RowData = new[]
                    {
                        new RowDefinition
                        {
                           SimpleRowData = new [] { parameters.WorkingProjected2DCrs.Summary }
                        }
                    }
                };

            // Two equal columns hold parameter names and values.
            var tableDef = new BasicTableDefinition
            {
                KeepWithNext = true,
                ColumnDefinitions = new int[] { 50, 50 },
                FontSize = fontSize
            };


            // The styled Parameter/Value row goes first, so a projection with three parameters
            // gives four rows.
            var rowDefs = new List<RowDefinition>();
            rowDefs.Add(new RowDefinition
            {
                SimpleRowData = new[] { "Parameter", "Value" },
                Style = subHeaderStyle,
            });

            foreach (var param in parameters.WorkingProjected2DCrs.Parameters)
            {
                rowDefs.Add(new RowDefinition
                {
                    SimpleRowData = new[] { param.Name, param.Value },
                });
            }

            tableDef.RowData = rowDefs;

            yield return tableDef;

            // Local Geodetic 2D CRS

            var localGeodeticCrs = parameters.WorkingProjected2DCrs.SourceGeographic2DCrs;

            // The local geographic CRS is the source CRS of the working projection, not a
            // separately configured one.
            yield return new BasicTableDefinition
            {
                KeepWithNext = true,
                ColumnDefinitions = new int[] { 100 },
                FontSize = fontSize,
                Header = new[] { $"Local Geographic 2D: {localGeodeticCrs.Name}" +
                    $"       EPSG: {localGeodeticCrs.Code}" },
            };

            yield return new BasicTableDefinition
            {
                Border = TableBorderType.All,
                KeepWithNext = true,
                ColumnDefinitions = new int[] { 100 },
                FontSize = fontSize,
                DefaultCellStyle = new Style { IsMultiline = true },
                RowData = new[]
                    {
                        new RowDefinition
                        {
                           SimpleRowData = new [] { localGeodeticCrs.Summary }
                        }
                    }
                };

            // Ellipsoid name, semi-major axis and inverse flattening come from the local datum;
            // the last two already carry their "a = " and "1/f = " prefixes.
            yield return new BasicTableDefinition
            {
                KeepWithNext = true,
                Border = TableBorderType.All,
                ColumnDefinitions = new int[] { 50, 50 },
                FontSize = fontSize,
                RowData = new[]
                {
                    new RowDefinition(){  SimpleRowData = new [] { "Parameter", "Value" }, Style = subHeaderStyle},
                    new RowDefinition(){  SimpleRowData = new [] { "Ellipsoid", localGeodeticCrs.Datum.Ellipsoid.Name} },
                    new RowDefinition(){  SimpleRowData = new [] { "Semi major axis", localGeodeticCrs.Datum.Ellipsoid.SemiMajorAxis} },
                    new RowDefinition(){  SimpleRowData = new [] { "Inverse flattening", localGeodeticCrs.Datum.Ellipsoid.InverseFlattening} },
                }
            };

            // GNSS Geodetic 2D CRS (only if different from local)

            var gnssGeodeticCrs = parameters.GnssGeographic2DCrs;

            // Codes are compared as strings; when the GNSS CRS has the same code as the local one,
            // its header and ellipsoid tables are skipped as duplicates.
            if (gnssGeodeticCrs.Code != localGeodeticCrs.Code)
            {
                yield return new BasicTableDefinition
                {
                    Border = TableBorderType.All,
                    KeepWithNext = true,
                    ColumnDefinitions = new int[] { 100 },
                    FontSize = fontSize,
                    Header = new[] { $"Global Navigation Satellite System (GNSS) Geographic 2D: {gnssGeodeticCrs.Name}" +
                    $"       EPSG: {gnssGeodeticCrs.Code}" },
                };

                yield return new BasicTableDefinition
                {
                    KeepWithNext = true,
                    Border = TableBorderType.All,
                    ColumnDefinitions = new int[] { 50, 50 },
                    FontSize = fontSize,
                    RowData = new[]
                    {
                        new RowDefinition(){  SimpleRowData = new [] { "Parameter", "Value" }, Style = subHeaderStyle},
                        new RowDefinition(){  SimpleRowData = new [] { "Ellipsoid", gnssGeodeticCrs.Datum.Ellipsoid.Name} },
                        new RowDefinition(){  SimpleRowData = new [] { "Semi major axis", gnssGeodeticCrs.Datum.Ellipsoid.SemiMajorAxis} },
                        new RowDefinition(){  SimpleRowData = new [] { "Inverse flattening", gnssGeodeticCrs.Datum.Ellipsoid.InverseFlattening} },
                    }
                };
            }

            // Transformations
            var operations = parameters.GnssToWorkingTransformation.Operations;

            // With no operations the enumeration ends here, so neither the transformation heading
            // nor an empty table is emitted.
            if (operations.Count == 0)
            {
                yield break;
            }

            yield return new BasicTableDefinition
            {
                Border = TableBorderType.All,
                KeepWithNext = true,
                ColumnDefinitions = new int[] { 100 },
                FontSize = fontSize,
                Header = new[] { "GNSS Geodetic to Local Geodetic Transformation" }
            };

            // This reuses the tableDef variable, and the table yielded earlier keeps its own rows.
            // The new header splits the transformation name and code over the two columns.
            tableDef = new BasicTableDefinition
            {
                KeepWithNext = true,
                Border = TableBorderType.All,
                ColumnDefinitions = new int[] { 50,50 },
                FontSize = fontSize,
                Header = new[] { parameters.GnssToWorkingTransformation.Name,
                    $"EPSG: {parameters.GnssToWorkingTransformation.Code}" }
            };

            // A fresh list is needed because the previous list still backs the parameter table
            // already yielded; clearing it would empty that table.
            rowDefs = new List<RowDefinition>();

            // Each operation adds a styled row with its name and code, then one row per parameter;
            // two operations with three parameters each give eight rows.
            foreach (var operation in operations)
            {
                rowDefs.Add(new RowDefinition
                {
                    SimpleRowData = new[] { operation.Name, $"EPSG: {operation.Code}" },
                    Style = subHeaderStyle
                });

                foreach (var parameter in operation.Parameters)
                {
                    rowDefs.Add(new RowDefinition
                    {
                        SimpleRowData = new[] { parameter.Name, parameter.Value }
                    });
                }
            }

            tableDef.RowData = rowDefs;

            yield return tableDef;

        }
    }
}
