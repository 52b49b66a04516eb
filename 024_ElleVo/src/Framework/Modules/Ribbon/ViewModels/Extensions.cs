/*
 * Converts the module's own ribbon sizing mode to the Infragistics enum of the same name, member
 * by member, so view models can pass model sizes to ribbon tools.
 */
using System;
using Infragistics.Windows.Ribbon;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal static class Extensions
    {
        public static RibbonToolSizingMode ToIfg(this ElleVo.Modules.Ribbon.Models.RibbonToolSizingMode value)
        {
            switch (value)
            {
                case ElleVo.Modules.Ribbon.Models.RibbonToolSizingMode.ImageOnly:
                    return RibbonToolSizingMode.ImageOnly;
                case ElleVo.Modules.Ribbon.Models.RibbonToolSizingMode.ImageAndTextNormal:
                    return RibbonToolSizingMode.ImageAndTextNormal;
                case ElleVo.Modules.Ribbon.Models.RibbonToolSizingMode.ImageAndTextLarge:
                    return RibbonToolSizingMode.ImageAndTextLarge;
                default:
                    // Any value outside the three listed members, such as an integer cast to the
                    // enum, throws instead of falling back to a default size.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
