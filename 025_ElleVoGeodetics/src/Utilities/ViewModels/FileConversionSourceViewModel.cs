/*
 * Holds the choices for reading coordinates from a delimited file: the source CRS, the two
 * coordinate columns, their unit and the number culture. Setting SourceCrs or updating the column
 * list reruns TrySelectValues. That method relabels the column pickers, keeps a chosen column that
 * still exists or else guesses one by name, and resets the unit options and unit.
 * CreateFileConversionSource then turns the chosen names into a unit object and column positions.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class FileConversionSourceViewModel : Screen
    {
        public BindableCollection<CultureInfo> AvailableCultures { get; } = new BindableCollection<CultureInfo>(Options.AllCultures);
        /// <summary>
        /// Used to parse numbers in the file; the invariant default expects a decimal point, so a
        /// file written with decimal commas needs a matching culture.
        /// </summary>
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>
        /// SourceCrs stays null here, so until it is set, any TrySelectValues run, such as after a
        /// column update, takes the geographic branch.
        /// </summary>
        public FileConversionSourceViewModel(IEnumerable<string> availableColumns)
        {
            AvailableColumns = new BindableCollection<string>(availableColumns);
            UnitOptions = new BindableCollection<string>();
            XColumnLabel = "X column";
            YColumnLabel = "Y column";
            UnitLabel = "Units";
        }

        /// <summary>
        /// Assigning through the setter runs TrySelectValues once against the empty column list;
        /// with no CRS available it assigns null.
        /// </summary>
        public FileConversionSourceViewModel() : this(Enumerable.Empty<string>())
        {
            SourceCrs = AvailableHorizontalCrs.FirstOrDefault();
        }

        /// <summary>
        /// Gets the collection of coordinate reference systems to choose from.
        /// </summary>
        public IEnumerable<IHorizontalCrs> AvailableHorizontalCrs
        {
            get
            {
                return Geodesy.Instance.AllAvailableHorizontalCrs;
            }
        }

        private IHorizontalCrs sourceCrs;
        /// <summary>
        /// Gets or sets the source coordinate reference system to translate from.
        /// </summary>
        public IHorizontalCrs SourceCrs
        {
            get { return sourceCrs; }
            // There is no equality check here, so reassigning the same CRS still notifies and
            // reselects the columns and unit.
            set
            {
                sourceCrs = value;
                NotifyOfPropertyChange("SourceCrs");
                TrySelectValues();
            }
        }

        public BindableCollection<string> AvailableColumns { get; }

        private string xColumnLabel;
        public string XColumnLabel
        {
            get { return xColumnLabel; }
            set
            {
                // The equality checks in this and the following setters skip notifications when
                // nothing changed.
                if (xColumnLabel == value) return;
                xColumnLabel = value;
                NotifyOfPropertyChange("XColumnLabel");
            }
        }

        private string xColumn;
        public string XColumn
        {
            get { return xColumn; }
            set
            {
                if (xColumn == value) return;
                xColumn = value;
                NotifyOfPropertyChange("XColumn");
            }
        }

        private string yColumnLabel;
        public string YColumnLabel
        {
            get { return yColumnLabel; }
            set
            {
                if (yColumnLabel == value) return;
                yColumnLabel = value;
                NotifyOfPropertyChange("YColumnLabel");
            }
        }

        private string yColumn;
        public string YColumn
        {
            get { return yColumn; }
            set
            {
                if (yColumn == value) return;
                yColumn = value;
                NotifyOfPropertyChange("YColumn");
            }
        }

        private string unitLabel;
        public string UnitLabel
        {
            get { return unitLabel; }
            set
            {
                if (unitLabel == value) return;
                unitLabel = value;
                NotifyOfPropertyChange("UnitLabel");
            }
        }

        public BindableCollection<string> UnitOptions { get; }

        private string unit;
        public string Unit
        {
            get { return unit; }
            set
            {
                if (unit == value) return;
                unit = value;
                NotifyOfPropertyChange("Unit");
            }
        }

        public void UpdateAvailableColumns(IEnumerable<string> availableColumns)
        {
            // Compared element by element in order; an identical list leaves the current
            // selections untouched.
            if (availableColumns.SequenceEqual(AvailableColumns))
            {
                return;
            }
            // The get-only collection is refilled in place, which keeps the same instance for
            // anything bound to it.
            AvailableColumns.Clear();
            AvailableColumns.AddRange(availableColumns);
            TrySelectValues();
        }

        /// <summary>
        /// Updates the available XY and Unit columns depending on the available columns and whether the source CRS is projected or geographic.
        /// </summary>
        private void TrySelectValues()
        {
            if (sourceCrs is ProjectedCrs projected)
            {
                XColumnLabel = "Easting column";
                YColumnLabel = "Northing column";

                // A chosen name that is still in the list is kept. Otherwise the first column
                // whose name contains the word, ignoring case, is picked, or null if none does.
                // For columns Station, Easting (m) and Northing (m), this gives Easting (m) and
                // Northing (m).
                if (!AvailableColumns.Contains(xColumn))
                {
                    XColumn = AvailableColumns.FirstOrDefault(i => i.Contains("easting", StringComparison.InvariantCultureIgnoreCase));
                }

                if (!AvailableColumns.Contains(yColumn))
                {
                    YColumn = AvailableColumns.FirstOrDefault(i => i.Contains("northing", StringComparison.InvariantCultureIgnoreCase));
                }

                // All length units are offered, but Unit is reset to the CRS's own unit on every
                // run, so an earlier unit choice is replaced after any CRS or column change.
                UnitOptions.Clear();
                UnitOptions.AddRange(LengthUnits.Units.Select(i => i.Name));

                Unit = projected.UoM.Name;
            }
            else
            {
                XColumnLabel = "Longitude column";
                YColumnLabel = "Latitude column";

                if (!AvailableColumns.Contains(xColumn))
                {
                    XColumn = AvailableColumns.FirstOrDefault(i => i.Contains("longitude", StringComparison.InvariantCultureIgnoreCase));
                }

                if (!AvailableColumns.Contains(yColumn))
                {
                    YColumn = AvailableColumns.FirstOrDefault(i => i.Contains("latitude", StringComparison.InvariantCultureIgnoreCase));
                }

                UnitOptions.Clear();
                UnitOptions.Add(AngleUnits.DecimalDegrees.Name);
                Unit = AngleUnits.DecimalDegrees.Name;
            }
        }

        public IFileConversionSource CreateFileConversionSource()
        {
            // Column positions are the chosen names' indexes in AvailableColumns, so that list
            // must follow the field order of each data row. First throws if no unit carries the
            // selected name.
            if (SourceCrs is ProjectedCrs projCrs)
            {
                return new Projected2DFileConversionSource
                {
                    SourceCrs = projCrs,
                    Unit = LengthUnits.Units.First(i => i.Name == Unit),
                    EastingColumnIndex = AvailableColumns.IndexOf(XColumn),
                    NorthingColumnIndex = AvailableColumns.IndexOf(YColumn),
                    Culture = Culture,
                };
            }
            else if (SourceCrs is Geographic2DCrs geoCrs)
            {
                return new Geographic2DFileConversionSource
                {
                    SourceCrs = geoCrs,
                    Unit = AngleUnits.Units.First(i => i.Name == Unit),
                    LongitudeColumnIndex = AvailableColumns.IndexOf(XColumn),
                    LatitudeColumnIndex = AvailableColumns.IndexOf(YColumn),
                    Culture = Culture,
                };
            }

            // Reached for a CRS that is neither a ProjectedCrs nor a Geographic2DCrs.
            throw new InvalidOperationException(SourceCrs.CrsKind + " is not supported");
        }
    }
}
