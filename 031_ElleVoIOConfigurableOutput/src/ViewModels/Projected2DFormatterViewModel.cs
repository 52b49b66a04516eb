/*
 * Edits a formatter for projected two-axis positions: besides the base Format and Alignment, it
 * holds a separate easting format, an optional easting alignment with a flag that says whether one
 * is set, and the order in which the axes are written. Values are copied from the formatter on
 * construction and written back in Save after the base fields.
 */
using ElleVo.IO.ConfigurableOutput.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class Projected2DFormatterViewModel : DataFormatterViewModel
    {
        private string eastingFormat;
        private int? eastingAlignment;
        private bool hasEastingAlignment;
        private NorthEastOrder northEastOrder;

        /// <summary>
        /// Passes the formatter's format choices to the base, then copies the easting fields and
        /// order.
        /// </summary>
        public Projected2DFormatterViewModel(Projected2DFormatter dataFormatter) : base(dataFormatter, Projected2DFormatter.FormatOptions)
        {
            EastingFormat = dataFormatter.EastingFormat;
            // HasEastingAlignment is derived from the stored alignment.
            EastingAlignment = dataFormatter.EastingAlignment;
            HasEastingAlignment = dataFormatter.EastingAlignment.HasValue;
            NorthEastOrder = dataFormatter.NorthEastOrder;
        }

        private Projected2DFormatter Projected2DFormatter => DataFormatter as Projected2DFormatter;

        public string EastingFormat
        {
            get { return eastingFormat; }
            set
            {
                if (value != eastingFormat)
                {
                    eastingFormat = value;
                    OnPropertyChanged(nameof(EastingFormat));
                }
            }
        }

        public int? EastingAlignment
        {
            get { return eastingAlignment; }
            set
            {
                // A change also raises a HasEastingAlignment notice so a control bound to the flag
                // re-reads it.
                if (value != eastingAlignment)
                {
                    eastingAlignment = value;
                    OnPropertyChanged(nameof(EastingAlignment));
                    OnPropertyChanged(nameof(HasEastingAlignment));
                }
            }
        }

        /// <summary>
        /// Turning the flag on leaves EastingAlignment as it is; turning it off clears it to null,
        /// so Save then stores no easting alignment.
        /// </summary>
        public bool HasEastingAlignment
        {
            get { return hasEastingAlignment; }
            set
            {
                if (value != hasEastingAlignment)
                {
                    hasEastingAlignment = value;
                    if (!hasEastingAlignment)
                    {
                        // Clearing the flag drops the alignment through the property, so an
                        // EastingAlignment change notice is raised.
                        EastingAlignment = null;
                    }
                    OnPropertyChanged(nameof(HasEastingAlignment));
                }
            }
        }

        public NorthEastOrder NorthEastOrder
        {
            get { return northEastOrder; }
            set
            {
                if (value != northEastOrder)
                {
                    northEastOrder = value;
                    OnPropertyChanged(nameof(NorthEastOrder));
                }
            }
        }

        /// <summary>
        /// Four choices: both axes in either order, or a single axis alone.
        /// </summary>
        public IEnumerable<Tuple<NorthEastOrder, string>> LatLonOrderOptions
        {
            get
            {
                yield return Tuple.Create(NorthEastOrder.NorthEast, "North/East");
                yield return Tuple.Create(NorthEastOrder.EastNorth, "East/North");
                yield return Tuple.Create(NorthEastOrder.North, "North");
                yield return Tuple.Create(NorthEastOrder.East, "East");
            }
        }

        public override void Save()
        {
            base.Save();

            // Easting values follow the base fields; a null alignment is written as null.
            Projected2DFormatter.EastingFormat = EastingFormat;
            Projected2DFormatter.EastingAlignment = EastingAlignment;
            Projected2DFormatter.NorthEastOrder = NorthEastOrder;
        }

        public override void SetDefaults()
        {
            // Defaults give each axis its own format string, clear the easting alignment through
            // its property (the default of int? is null), and select EastNorth order.
            Format = "N0.00 u";
            Alignment = default;

            EastingFormat = "E0.00 u";
            EastingAlignment = default;
            NorthEastOrder = NorthEastOrder.EastNorth;
        }
    }
}
