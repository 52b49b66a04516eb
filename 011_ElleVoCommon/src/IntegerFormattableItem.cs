/*
 * Integer formattable item that adds no members of its own: each constructor (empty, copy, or from
 * an XML element) hands straight to FormattableItem.
 */
using System.Xml.Linq;

namespace ElleVo.Common 
{
    /// <summary>
    /// Defines an integer formattable item.
    /// </summary>
    public class IntegerFormattableItem : FormattableItem
    {
        #region Constructors

        public IntegerFormattableItem()
        {
        }

        public IntegerFormattableItem(IntegerFormattableItem other) :
            base(other)
        {
        }

        public IntegerFormattableItem(XElement element) :
            base(element)
        {
        }
        #endregion // Constructors
    }
}
