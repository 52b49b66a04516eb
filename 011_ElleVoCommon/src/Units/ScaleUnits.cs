/*
 * Holds the table of dimensionless scale units and the conversions, EPSG code lookups and WPF
 * string converters built on it. The static constructor fills Units before any member runs.
 * Enum-based lookups index that array by the ScaleUnit value, so array position must follow enum
 * order. ToUnitType rescales values through each unit's FactorB/FactorC ratio, and the two
 * converters turn Scale values into text and parse edited text back.
 */
namespace ElleVo.Common.Units
{
    using System;
    using System.Linq;
    using System.Windows.Data;
    using System.Globalization;

    public static class ScaleUnits
    {
        /// <summary>
        /// Shared and writable; replacing or reordering entries changes what GetUnit, ToUnitType
        /// and ParseUnit return for every caller.
        /// </summary>
        public static Unit[] Units;

        #region EPSG UNITS
        /// <summary>
        /// Of these codes, the first four are passed into the table rows and returned by
        /// GetScaleEpsgCode.
        /// </summary>
        public const int EpsgUomUnity = 9201;
        public const int EpsgUomPpm = 9202;
        public const int EpsgUomCoefficient = 9203;
        public const int EpsgUomPartsPerBillion = 1028;
        public const int EpsgUomPartsPerMillionPerYear = 1041;
        public const int EpsgUomPartsPerBillionPerYear = 1030;
        #endregion

        static ScaleUnits()
        {
            Units = new Unit[]
            {
            // Please Note: Indexes should be kept in order of Enumeration.  GetUnit extension method is based upon that order.

            // UnitType, Catalog,      Name,                                    Symbol, Baseunit, Offset,    FactorB,          FactorC,          Code,                        Aliases
            new Unit(0, CatalogName.EPSG, "unity",            "",   "unity", 0, 1, 1, 0, EpsgUomUnity) { Description = "EPSG standard unit for scale. SI coherent derived unit (standard unit) for dimensionless quantity, expressed by the number one but this is not explicitly shown." },
            new Unit(1, CatalogName.EPSG, "ppm",              "ppm",   "unity", 0, 1, 1000000, 0, EpsgUomPpm) { Description = "A ratio of values divided by 1E6 where the original values were in the same units." },
            new Unit(2, CatalogName.EPSG, "",                 "",   "unity", 0, 1, 1, 0, EpsgUomCoefficient) { Description = "Used when parameters are coefficients. They inherently take the units which depend upon the term to which the coefficient applies." },
            new Unit(3, CatalogName.EPSG, "ppb",              "ppb",   "unity", 0, 1, 1000000000, 0, EpsgUomPartsPerBillion) { Description = "A ratio of values divided by 1E9 where the original values were in the same units." },
            };
        }

        /// <summary>
        /// A direct array index, not a search: an enum value outside 0 to Units.Length-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Unit GetUnit(this ScaleUnit unit)
        {
            return Units[(int)unit];
        }

        public static int GetScaleEpsgCode(ScaleUnit unit)
        {
            switch (unit)
            {
            case ScaleUnit.Unity:
                return EpsgUomUnity;
            case ScaleUnit.PartsPerMillion:
                return EpsgUomPpm;
            case ScaleUnit.Coefficient:
                return EpsgUomCoefficient;
            case ScaleUnit.PartsPerBillion:
                return EpsgUomPartsPerBillion;
            default:
                // Any other enum value, including an undefined cast, ends here.
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// When the units are equal, the input is returned untouched. Otherwise the value is
        /// multiplied by the source FactorB/FactorC and divided by the target's. For example, 5 in
        /// a unit with ratio 1/1e9 converted to one with ratio 1/1e6 gives 5 × 1e-9 / 1e-6 = 0.005.
        /// </summary>
        public static Scale ToUnitType(Scale scale, ScaleUnit newUom)
        {
            if (scale.Units == newUom)
                return scale;

            return new Scale(scale.Value * (Units[(int)scale.Units].FactorB / Units[(int)scale.Units].FactorC / (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)),
                newUom);
        }

        /// <summary>
        /// The target ratio comes from the passed Unit instead of the table. Both the equality test
        /// and the result's unit use newUom.Code cast to ScaleUnit.
        /// </summary>
        public static Scale ToUnitType(Scale scale, Unit newUom)
        {
        	if ((int) scale.Units == newUom.Code)
				return scale;

        	return new Scale(scale.Value*(Units[(int) scale.Units].FactorB/Units[(int) scale.Units].FactorC/(newUom.FactorB/newUom.FactorC)),
        	                 (ScaleUnit) newUom.Code);
        }

        /// <summary>
        /// Searches by Code rather than by index; First throws InvalidOperationException when no
        /// entry's Code equals the enum value.
        /// </summary>
        public static Unit ToUnit(this ScaleUnit unit)
        {
            return Units.First(i => i.Code == (int)unit);
        }

        public static Unit ParseUnit(string symbolOrName)
        {
            return UnitExtensions.ParseUnit(Units, symbolOrName);
        }
    }

    /// <summary>
    /// Input that is not a Scale, null included, yields DependencyProperty.UnsetValue, which tells
    /// a binding to use its fallback.
    /// </summary>
    [ValueConversion(typeof(Scale), typeof(string))]
    public class ScaleStringConverter : IValueConverter
    {
    	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    	{
			if (value is Scale)
			{
				var depthString = (Scale) value;
				// The parameter is the number format and must be a string, or the cast throws.
				if (parameter != null)
				{
					var numberFormat = (string)parameter;
					return depthString.ToString(numberFormat);
				}
				return depthString.ToString();
			}
			return System.Windows.DependencyProperty.UnsetValue;
    	}

    	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    	{
			// Any parse failure, including a null or non-string value, is swallowed and the
			// original value goes back to the binding.
			try
			{
				return Scale.Parse((string) value, culture);
			}
			// ReSharper disable once EmptyGeneralCatchClause
			catch (Exception)
			{}
    		return value;
    	}
    }

    [ValueConversion(typeof(Scale), typeof(string))]
    public class ScalePpmStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Scale)
            {
                // The value is always shown in ppm, whatever unit it holds.
                var scale = ((Scale)value).ToPpm();
                if (parameter != null)
                {
                    var numberFormat = (string)parameter;
                    return scale.ToString(numberFormat);
                }
                return scale.ToString("##0.000000 U");
            }
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Scale.Parse still gets the original text and the binding culture. For example,
                // "3 ppb" is parsed with its unit, while "12.5" becomes 12.5 ppm.
                var val = ((string)value).ToUpper();
                // The bare-number branch uses double.Parse without a culture argument, so it
                // follows the thread's current culture.
                if (val.ToUpper().Contains("PPM")
                     || val.ToUpper().Contains("PPB")
                     || val.ToUpper().Contains("UNITY"))
                    return Scale.Parse((string)value, culture);
                else
                    return new Scale(double.Parse(val), ScaleUnit.PartsPerMillion);
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            { }
            return value;
        }
    }
}
