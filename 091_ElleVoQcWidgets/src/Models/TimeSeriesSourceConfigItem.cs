/*
 * Holds the editable settings of one plotted series as a bindable object and keeps three choices
 * consistent: the data source, the observed property and its unit. Setting DataSource refills
 * Properties from the converter's list for the observation type and picks the first property.
 * Setting PropertyInfo then refills Units for the property type and picks the first unit. The
 * other settings raise a change notification on each set. Two Equals overloads compare field by
 * field, either with another item or with a live property source, and treat two NaN axis limits as
 * equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.QcWidgets.Models
{
    internal class TimeSeriesSourceConfigItem : BindableObject, IEquatable<TimeSeriesSourceConfigItem>,
        IEquatable<IObservationPropertySource>
    {
        /// <summary>
        /// Backing fields for the bindable properties below; the constructor writes color directly,
        /// so no Color notification is raised there.
        /// </summary>
        private DataSource dataSource;
        private PropertyInfo propertyInfo;
        private Unit unit;
        private string displayName;
        private bool plot;
        private int thickness;
        private Color color;
        private Color lowWarningColor;
        private Color highWarningColor;
        private double yMaximumValue;
        private double yMinimumValue;
        private TrendLineTypeCommon trendLineType;
        private Color trendLineColor;
        private double trendLineThickness;
        private int trendLinePeriod;
        private int trendLineZIndex;

        /// <summary>
        /// Defaults match those of QcObservationSource except for a trend line thickness of 0.5.
        /// DataSource, PropertyInfo and Unit start as null, and Properties and Units start empty.
        /// </summary>
        public TimeSeriesSourceConfigItem(Guid id)
        {
            Id = id;
            Properties = new AddRangeObservableCollection<PropertyInfo>();
            Units = new AddRangeObservableCollection<Unit>();
            Plot = true;
            Thickness = 2;
            color = Colors.Green;
            YMaximumValue = double.NaN;
            YMinimumValue = double.NaN;
            TrendLineType = TrendLineTypeCommon.None;
            TrendLineZIndex = 1;
            TrendLineColor = Colors.Yellow;
            TrendLinePeriod = 1;
            TrendLineThickness = 0.5;
            LowWarningColor = Colors.Yellow;
            HighWarningColor = Colors.Yellow;
        }

        /// <summary>
        /// Copies through the setters, and the order matters. DataSource fills Properties;
        /// PropertyInfo is then resolved by name in that list and fills Units; Unit finally
        /// replaces the first unit that PropertyInfo chose. The copy shares the original's Id, but
        /// its Properties and Units are refilled, not shared.
        /// </summary>
        public TimeSeriesSourceConfigItem(TimeSeriesSourceConfigItem other) : this(other.Id)
        {
            DataSource = other.DataSource;
            PropertyInfo = other.PropertyInfo;
            Unit = other.Unit;
            DisplayName = other.DisplayName;
            Plot = other.Plot;
            Thickness = other.Thickness;
            Color = other.Color;
            YMaximumValue = other.YMaximumValue;
            YMinimumValue = other.YMinimumValue;
            TrendLineType = other.TrendLineType;
            TrendLineColor = other.trendLineColor;
            TrendLinePeriod = other.TrendLinePeriod;
            TrendLineZIndex = other.TrendLineZIndex;
            TrendLineThickness = other.TrendLineThickness;
            LowWarningColor = other.LowWarningColor;
            HighWarningColor = other.HighWarningColor;
        }

        public Guid Id { get; }

        /// <summary>
        /// Only a change of observation type refills Properties, so switching between two sources
        /// of the same type keeps the current property, units and unit. Setting null clears
        /// Properties and, through the PropertyInfo setter, also clears Units and Unit.
        /// </summary>
        public DataSource DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource == value)
                    return;
                var observationTypeChanged = dataSource?.ObservationType != value?.ObservationType;
                dataSource = value;
                if (dataSource != null)
                {
                    if (observationTypeChanged)
                    {
                        Properties.Reset(UnitConverter.GetProperties(dataSource.ObservationType));
                        // Assigning PropertyInfo here cascades into the Units refill.
                        PropertyInfo = Properties.FirstOrDefault();
                    }
                }
                else
                {
                    Properties.Clear();
                    PropertyInfo = null;
                }

                NotifyOfPropertyChange("DataSource");
            }
        }

        public AddRangeObservableCollection<PropertyInfo> Properties { get; }

        public PropertyInfo PropertyInfo
        {
            get => propertyInfo;
            set
            {
                if (propertyInfo == value)
                    return;
                // The type change is judged between the old property and the incoming value, so
                // moving between two properties of the same type keeps the current unit list and
                // unit.
                var propertyTypeChanged = propertyInfo?.PropertyType != value?.PropertyType;
                propertyInfo = value;

                // Replaces the value with the entry of the same name from Properties, so the
                // stored instance comes from that list. A name the list lacks gives null, which
                // clears Units and Unit.
                propertyInfo = Properties.FirstOrDefault(i => i.Name == value?.Name);
                if (propertyInfo != null)
                {
                    if (propertyTypeChanged)
                    {
                        Units.Reset(UnitConverter.GetUnits(propertyInfo.PropertyType));
                        Unit = Units.FirstOrDefault();
                    }
                }
                else
                {
                    Units.Clear();
                    Unit = null;
                }

                NotifyOfPropertyChange("PropertyInfo");
            }
        }

        public AddRangeObservableCollection<Unit> Units { get; }

        /// <summary>
        /// Not checked against Units, so any unit can be assigned; the PropertyInfo setter
        /// overwrites it when the property type changes.
        /// </summary>
        public Unit Unit
        {
            get => unit;
            set
            {
                unit = value;
                NotifyOfPropertyChange("Unit");
            }
        }

        public string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                NotifyOfPropertyChange("DisplayName");
            }
        }

        public bool Plot
        {
            get => plot;
            set
            {
                plot = value;
                NotifyOfPropertyChange("Plot");
            }
        }

        public int Thickness
        {
            get => thickness;
            set
            {
                // Values of zero or below are stored as 1, so 0 or -3 becomes 1 while 4 stays 4.
                thickness = value > 0 ? value : 1;
                NotifyOfPropertyChange("Thickness");
            }
        }

        public Color Color
        {
            get => color;
            set
            {
                color = value;
                NotifyOfPropertyChange("Color");
            }
        }

        public Color LowWarningColor
        {
            get => lowWarningColor;
            set
            {
                lowWarningColor = value;
                NotifyOfPropertyChange("LowWarningColor");
            }
        }

        public Color HighWarningColor
        {
            get => highWarningColor;
            set
            {
                highWarningColor = value;
                NotifyOfPropertyChange("HighWarningColor");
            }
        }

        public double YMaximumValue
        {
            get => yMaximumValue;
            set
            {
                yMaximumValue = value;
                NotifyOfPropertyChange("YMaximumValue");
            }
        }

        public double YMinimumValue
        {
            get => yMinimumValue;
            set
            {
                yMinimumValue = value;
                NotifyOfPropertyChange("YMinimumValue");
            }
        }

        /// <summary>
        /// Yields every defined TrendLineTypeCommon value, computed again on each read.
        /// </summary>
        public IEnumerable<TrendLineTypeCommon> TrendLineTypes => Enum.GetValues(typeof(TrendLineTypeCommon))
            .Cast<TrendLineTypeCommon>();

        public TrendLineTypeCommon TrendLineType
        {
            get => trendLineType;
            set
            {
                trendLineType = value;
                NotifyOfPropertyChange("TrendLineType");
            }
        }

        public Color TrendLineColor
        {
            get => trendLineColor;
            set
            {
                trendLineColor = value;
                NotifyOfPropertyChange("TrendLineColor");
            }
        }

        public double TrendLineThickness
        {
            get => trendLineThickness;
            set
            {
                trendLineThickness = value;
                NotifyOfPropertyChange("TrendLineThickness");
            }
        }

        public int TrendLinePeriod
        {
            get => trendLinePeriod;
            set
            {
                trendLinePeriod = value;
                NotifyOfPropertyChange("TrendLinePeriod");
            }
        }

        public int TrendLineZIndex
        {
            get => trendLineZIndex;
            set
            {
                trendLineZIndex = value;
                NotifyOfPropertyChange("TrendLineZIndex");
            }
        }

        /// <summary>
        /// Compares the Id and every setting; DataSource, PropertyInfo and Unit are compared with
        /// ==. NaN never equals NaN, so each axis limit counts as equal when both sides are NaN;
        /// two items left at the default limits therefore match.
        /// </summary>
        public bool Equals(TimeSeriesSourceConfigItem other)
        {
            if (other == null) return false;
            return Id == other.Id
                   && DataSource == other.DataSource
                   && PropertyInfo == other.PropertyInfo
                   && Unit == other.Unit
                   && DisplayName == other.DisplayName
                   && Plot == other.Plot
                   && Thickness == other.Thickness
                   && Color == other.Color
                   && TrendLineType == other.TrendLineType
                   && TrendLineColor == other.TrendLineColor
                   && TrendLinePeriod == other.TrendLinePeriod
                   && TrendLineThickness == other.TrendLineThickness
                   && TrendLineZIndex == other.TrendLineZIndex
                   && LowWarningColor == other.LowWarningColor
                   && HighWarningColor == other.HighWarningColor
                   && ((double.IsNaN(YMaximumValue) && double.IsNaN(other.YMaximumValue))
                       || YMaximumValue == other.YMaximumValue)
                   && ((double.IsNaN(YMinimumValue) && double.IsNaN(other.YMinimumValue))
                       || YMinimumValue == other.YMinimumValue);
        }

        /// <summary>
        /// Applies the same rules to a live property source, so an item can be compared with a
        /// running source without converting either. The Properties and Units lists take no part in
        /// either comparison.
        /// </summary>
        public bool Equals(IObservationPropertySource other)
        {
            if (other == null)
                return false;
            return Id == other.Id
                   && DataSource == other.DataSource
                   && PropertyInfo == other.PropertyInfo
                   && Unit == other.Unit
                   && DisplayName == other.DisplayName
                   && Plot == other.Plot
                   && Thickness == other.Thickness
                   && Color == other.Color
                   && TrendLineType == other.TrendLineType
                   && TrendLineColor == other.TrendLineColor
                   && TrendLinePeriod == other.TrendLinePeriod
                   && TrendLineThickness == other.TrendLineThickness
                   && LowWarningColor == other.LowWarningColor
                   && HighWarningColor == other.HighWarningColor
                   && TrendLineZIndex == other.TrendLineZIndex
                   && ((double.IsNaN(YMaximumValue) && double.IsNaN(other.YMaximumValue))
                       || YMaximumValue == other.YMaximumValue)
                   && ((double.IsNaN(YMinimumValue) && double.IsNaN(other.YMinimumValue))
                       || YMinimumValue == other.YMinimumValue);
        }
    }
}
