/*
 * Provides the WPF menu items an implementer exposes.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.Common.ViewModel
{
    public interface IMenuItems
    {
        IEnumerable<WPFMenuItem> MenuItems { get; }
    }
}
