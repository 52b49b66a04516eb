/*
 * Dialog screen that holds a WMS URL entered by the user; Ok closes it with true and Cancel with
 * false.
 */
using Caliburn.Micro;
using ElleVo.Gis.LocalizedResources;

namespace ElleVo.Gis.Wms.ViewModels
{
    internal sealed class AddWmsViewModel : Screen
    {
        public AddWmsViewModel()
        {
            DisplayName = Strings.AddWMS;
        }
        public string Url { get; set; }

        public void Ok()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

    }
}
