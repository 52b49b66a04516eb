/*
 * Dialog version of the horizontal CRS configuration view model that adds an OK/Cancel button set
 * bound to itself. It edits no user settings, so it reports no changes and is always valid.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics.ViewModels
{
    internal class ConfigureHorizontalCrsDialogViewModel :
        ConfigureHorizontalCrsViewModel, ISaveable
    {
        /// <summary>
        /// Passes false as the base's second argument. The button view model receives this instance
        /// so it can reach the ISaveable members below.
        /// </summary>
        public ConfigureHorizontalCrsDialogViewModel(GeodesyModel model) : 
            base(model, false)
        {
            DialogButtonsViewModel =
                new DialogButtonsViewModel(DialogButtons.OkCancel, this);
        }

        public DialogButtonsViewModel DialogButtonsViewModel { get; set; }

        #region ISaveable impl
        public bool HasChanges()
        {
            return false;
        }

        public void SaveChanges()
        {
            // no changing of user settings in this interface
        }

        public void RevertChanges()
        {
            // no op, because no changing of user settings in this interface
        }

        public bool IsValid()
        {
            return true;
        }
        #endregion ISaveable impl
    }
}
