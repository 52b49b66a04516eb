/*
 * Dialog screen holding one setting, a polyline simplification tolerance that starts at 0 m; Ok
 * closes it with a true result and Cancel with false.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;

namespace ElleVo.SurveyLines.ViewModels
{
    class ImportPolylineViewModel : Screen
    {
        #region Constructors

        public ImportPolylineViewModel()
        {
            DisplayName = "Import polyline";
            SimplificationTolerance = Length.FromMetres(0);
        }

        #endregion

        #region Properties

        public Length SimplificationTolerance { get; set; }

        #endregion

        #region Methods


        public void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

        #endregion
    }
}
