/*
 * Holds editable copies of one Datum's name and origin. HasChanges compares them with the datum's
 * fields, and SaveChanges writes them back onto the datum object; neither method touches the
 * database.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Models;
using System.Windows;

namespace ElleVo.Geodetics.ViewModels
{
    public class EditVerticalDatumViewModel : ViewModelBase
    {
        /// <summary>
        /// The values are copied here, so the datum itself stays unchanged until SaveChanges.
        /// </summary>
        public EditVerticalDatumViewModel(Datum datum)
        {
            Datum = datum;

            Name = datum.datum_name;
            Origin = datum.origin_description;
        }

        public Datum Datum { get; set; }

        #region Bound Properties

        public string Name { get; set; }
        public string Origin { get; set; }

        #endregion Bound Properties

        #region Public Methods

        /// <summary>
        /// Uses ordinal string comparison, so null and an empty string count as different.
        /// </summary>
        public bool HasChanges()
        {
            if (Name != Datum.datum_name ||
                Origin != Datum.origin_description)
            {
                return true;
            }

            return false;
        }

        public void SaveChanges()
        {
            Datum.datum_name = Name;
            Datum.origin_description = Origin;
        }

        #endregion Public Methods
    }
}
