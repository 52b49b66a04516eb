using System;
using System.Collections.Generic;

namespace ElleVo.Common
{
    /// <summary>
    /// A formattable item whose value can be written in a selectable unit of measure.
    /// </summary>
    public interface IUnitFormattableItem
    {
        /// <summary>
        /// Gets or sets the selected unit key, one of the keys in <see cref="UnitsOptions"/>.
        /// </summary>
        int? Units { get; set; }

        /// <summary>
        /// Gets the available units as pairs of unit key and display name.
        /// </summary>
        IEnumerable<Tuple<int, string>> UnitsOptions { get; }
    }
}
