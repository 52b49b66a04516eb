/*
 * Adds a unit to single-value formatters. The unit is chosen from the property type at
 * construction, written to XML as a UnitSymbol element, and carried through FormatterConfig as a
 * code. GetConfig and UpdateConfig form a round trip, with the subclass's GetUnit turning the
 * stored code back into a Unit.
 */
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Formatters.Models
{
	//Common base for formatters that do basic conversions (no interpolation or compounding)
	public abstract class BasicUnitFormatter<T, T1> : BasicFormatter<T, T1>, IHaveUnit
        where T: Observation
        where T1: BaseObs
    {
        public abstract Type PropertyType { get; }

        protected BasicUnitFormatter(QueryDataSourceProvider<T> provider, bool headerIsFullpath = false) :
			base(provider, headerIsFullpath)
        {
            // PropertyType is abstract and is read in the base constructor, so a subclass override
            // runs before the subclass constructor body and cannot rely on fields that body sets.
            Units = UnitConverter.GetDisplayUnit(PropertyType);
        }

        /// <summary>
        /// Units is not assigned by this constructor or by the XElement one.
        /// </summary>
        protected BasicUnitFormatter(BasicFormatter<T, T1> other) : base(other)
        {
            
        }

        protected BasicUnitFormatter(XElement element) : base(element)
        {
		}

        public override XElement ToXElement(XName name)
        {
            var xelem = base.ToXElement(name);
            if (Units != null)
            {
                // Skipped when no unit is set, so the element is absent rather than empty.
                xelem.Add(new XElement("UnitSymbol", Units.Symbol));
            }
            return xelem;
        }

        protected abstract Unit GetUnit(int? code);

		public Unit Units { get; set; }

		/// <summary>The symbol of the unit, as ToXElement stores it.</summary>
		public string UnitSymbol => Units?.Symbol;

	    public virtual string GetUnitSymbol()
	    {
		    // Returns "--" when no unit is set.
		    if (Units == null)
			    return "--";
		    return Units.Symbol;
	    }

		public override FormatterConfig GetConfig()
        {
            var config = new FormatterConfig
            {
                Id = Id,
                DataProvider = DataProvider,
                Items = 
                {
                    new FormattableItem()
                    {
                        // Output is always true here, and SelectedUnit is null when Units is null.
                        Alignment = Alignment,
                        Format = Format,
                        HeaderName = HeaderName,
                        Output = true,
                        Tag = VariableName,
                        SelectedUnit = Units?.Code
                    }
                }
            };
            return config;
        }

        public override void UpdateConfig(FormatterConfig formatterConfig)
        {
            base.UpdateConfig(formatterConfig);
            // Only the first item is read. With no items, Units keeps its value.
            var formatItem = formatterConfig.Items.FirstOrDefault();
            if (formatItem != null)
            {
                // GetUnit receives the code, which may be null, and its result replaces Units.
                Units = GetUnit(formatItem.SelectedUnit);
            }
        }

	}
}
