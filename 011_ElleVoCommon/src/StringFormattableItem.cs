/*
 * String formattable item with no members of its own; its empty, copy and XML-element constructors
 * only pass through to FormattableItem.
 */
using System.Xml.Linq;

namespace ElleVo.Common 
{
    /// <summary>
    /// Defines a string formattable item.
    /// </summary>
    public class StringFormattableItem : FormattableItem
    {
        #region Constructors

        public StringFormattableItem()
        {
        }

        public StringFormattableItem(StringFormattableItem other)
            : base(other)
        {
        }

        public StringFormattableItem(XElement element) :
            base(element)
        {
        }
        #endregion // Constructors
    }
}
