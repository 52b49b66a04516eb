/*
 * Pairs a firmware version value with a display name, both fixed at construction, for a selection
 * list.
 */
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    class FirmwareVersionRefViewModel : BindableObject
    {
        public FirmwareVersionRefViewModel(FirmwareVersion firmwareVersion, string name)
        {
            Name = name;
            Model = firmwareVersion;
        }

        public string Name { get; }

        public FirmwareVersion Model { get; }
    }
}
