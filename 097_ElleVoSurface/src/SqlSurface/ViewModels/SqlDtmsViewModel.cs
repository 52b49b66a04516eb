/*
 * Lists SQL Spatial DTMs, creating an SqlDtmViewModel for each item and removing the selected DTM
 * through the SQL DTM service after the user confirms.
 */
using ElleVo.Framework;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.Models;
using System;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    class SqlDtmsViewModel : DtmsBaseViewModel<SqlDtm>
    {
        public SqlDtmsViewModel(SqlDtmService service, DialogButtons dialogButtons) : base(service, dialogButtons)
        {
            DisplayName = "SQL Spatial DTMs";
        }

        override protected DtmViewModel GetViewModel(SqlDtm item)
        {
            return new SqlDtmViewModel(item, DialogButtons.None);
        }

        /// <summary>
        /// Null when the base class's service is not an SqlDtmService.
        /// </summary>
        private SqlDtmService sqlService
        {
            get { return service as SqlDtmService; }
        }

        override public void Remove()
        {
            // Nothing happens without a selection or when the user answers No; removal is keyed by
            // the DTM's DbId.
            if (selectedItem != null && MessageBox.Show(String.Format("Are you sure you want to remove DTM {0}?", selectedItem.Name), "Remove DTM", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                sqlService.RemoveDtm(new DtmRemoveSpec(selectedItem.DbId));
            }
        }
    }
}
