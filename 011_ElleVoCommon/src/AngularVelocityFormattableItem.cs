using System;
using System.Collections.Generic;
using System.Xml.Linq;

using ElleVo.Common.Units;

namespace ElleVo.Common 
{
    /// <summary>
    /// Defines an angular velocity formattable item.
    /// </summary>
    public class AngularVelocityFormattableItem : FormattableItem, IUnitFormattableItem
    {
        #region Constructors

        /// <summary>
        /// New items start with unit key 4 selected; the copy and XML constructors leave the unit
        /// to the base class instead.
        /// </summary>
        public AngularVelocityFormattableItem()
        {
            SelectedUnit = 4;
        }

        public AngularVelocityFormattableItem(AngularVelocityFormattableItem other) :
            base(other)
        {
        }

        public AngularVelocityFormattableItem(XElement element) :
            base(element)
        {
        }
        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or Sets the units of measurement for this angular velocity.
        /// </summary>
        public int? Units 
        { 
            // Units is a typed alias for SelectedUnit, so setting either one changes both.
            get 
            { 
                return SelectedUnit; 
            }
            set 
            {
                SelectedUnit = value;
            }
        }

        /// <summary>
        /// Gets the options available for units of measure as a sequence of int key and string value pairs.
        /// </summary>
        public IEnumerable<Tuple<int, string>> UnitsOptions
        {
            // The unit enum keys are cast to int so the options can be matched against the int
            // SelectedUnit; the sequence is rebuilt lazily on every enumeration.
            get
            {
                foreach (var uomKeyValue in AngularVelocity.AngularVelocityUnitOfMeasureOptions)
                {
                    yield return Tuple.Create((int)uomKeyValue.Item1, uomKeyValue.Item2);
                }
            }
        }
        #endregion // Properties
    }
}
