/*
 * Picker state over station names that preselects the first name; an empty sequence leaves
 * SelectedItem null.
 */
namespace ElleVo.Surface.Tides.ViewModels
{
    public class TideImporterStationSelectionViewModel
    {
        public TideImporterStationSelectionViewModel(System.Collections.Generic.IEnumerable<string> stations)
        {
            // The sequence itself is kept, so each reader of Stations enumerates it again.
            Stations = stations;
            foreach (var item in stations)
            {
                SelectedItem = item;
                break;
            }
        }

        public System.Collections.Generic.IEnumerable<string> Stations { get; protected set; }

        public string SelectedItem { get; set; }
    }
}
