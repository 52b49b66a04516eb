using System;
using System.Collections.Generic;
using System.Xml.Linq;

using ElleVo.Common.Units;

namespace ElleVo.Common 
{
    /// <summary>
    /// Defines an angular acceleration formattable item.
    /// </summary>
    public class AngularAccelerationFormattableItem : FormattableItem, IUnitFormattableItem
    {
        #region Constructors

        /// <summary>
        /// New items start with unit key 4 selected; the copy and XML constructors leave the unit
        /// to the base class instead.
        /// </summary>
        public AngularAccelerationFormattableItem()
        {
            SelectedUnit = 4;
        }

        public AngularAccelerationFormattableItem(AngularAccelerationFormattableItem other) :
            base(other)
        {
        }

        public AngularAccelerationFormattableItem(XElement element) :
            base(element)
        {
        }
        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets or Sets the units of measurement for this angular acceleration.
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
                foreach (var uomKeyValue in AngularAcceleration.AngularAccelerationUnitOfMeasureOptions)
                {
                    yield return Tuple.Create((int)uomKeyValue.Item1, uomKeyValue.Item2);
                }
            }
        }
        #endregion // Properties
    }
}
