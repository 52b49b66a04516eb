/*
 * Two view models save edits to a DTM. Each packs the edited name, description, CRS codes, use
 * flag, priority, accuracy and display into a DtmUpdateSpec and passes it to the model's UpdateDtm
 * when HasChanges reports edits, then calls the base SaveChanges.
 */
using ElleVo.Framework;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.Models;

namespace ElleVo.Surface.SqlSurface.ViewModels
{
    internal class SqlDtmViewModel : DtmViewModel
    {
        #region Constructors

        public SqlDtmViewModel(SqlDtm dtm, DialogButtons buttons = DialogButtons.None)
            : base(dtm, buttons)
        {
        }

        #endregion

        #region Props

        /// <summary>
        /// Uses an as-cast, so this is null when Dtm is not a SqlDtm.
        /// </summary>
        public SqlDtm SqlDtm => Dtm as SqlDtm;

        #endregion

        #region Methods

        public override void SaveChanges()
        {
            // The update is sent only when edits exist, and always before base.SaveChanges runs.
            if (HasChanges())
            {
                var spec = new DtmUpdateSpec(
                   SqlDtm.DbId, Name, Description, SelectedHorizontalCrs.CrsCode, SelectedVerticalCrs.CrsCode, IsUsed, Priority, accuracy,
                    Dtm.Id, Display);
                SqlDtm.UpdateDtm(spec);
            }
            base.SaveChanges();
        }

        #endregion
    }

    internal class FileDtmViewModel : DtmViewModel
    {
        #region Constructors

        public FileDtmViewModel(DtmBase dtm, DialogButtons buttons = DialogButtons.None)
            : base(dtm, buttons)
        {
        }

        #endregion

        #region Props

        /// <summary>
        /// Uses an as-cast: the constructor accepts any DtmBase, but this is null unless Dtm is a
        /// FileDtm.
        /// </summary>
        public FileDtm FileDtm => Dtm as FileDtm;

        #endregion

        #region Methods

        public override void SaveChanges()
        {
            // Follows the same order as the SQL view model.
            if (HasChanges())
            {
                var spec = new DtmUpdateSpec(
                    FileDtm.DbId, Name, Description, SelectedHorizontalCrs.CrsCode, SelectedVerticalCrs.CrsCode, IsUsed, Priority, accuracy,
                    FileDtm.Id, Display);
                FileDtm.UpdateDtm(spec);
            }
            base.SaveChanges();
        }

        #endregion
    }
}
