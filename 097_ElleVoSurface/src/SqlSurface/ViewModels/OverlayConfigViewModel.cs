/*
 * Declares ColumnData, which holds a list of column names, and OverlayConfigViewModel, which has
 * only an empty constructor.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    public class ColumnData
    {
        public IList<string> Columns { get; set; }

    }
    internal class OverlayConfigViewModel
    {
        public OverlayConfigViewModel()
        {}
    }
}
