/*
 * Maps a range-test option to its setup view model. MR gives MeasureRangeSetupViewModel, MI gives
 * MeasureIndividualSetupViewModel, and SI gives SimultaneousInterrogationSetupViewModel, the only
 * one that receives the transceiver controller.
 */
using System;

namespace ElleVo.Acoustics.RangeTestTool.ViewModels
{
    class MeasureSetupViewModelFactory
    {
        public static MeasureSetupViewModel Create(RangeTestTool.Models.RangeTestOption rangeTestOption, IBeaconService beaconProvider, Acoustics.Models.G6TransceiverController transceiverController)
        {
            switch (rangeTestOption)
            {
                case RangeTestTool.Models.RangeTestOption.MR: return new MeasureRangeSetupViewModel(beaconProvider);
                case RangeTestTool.Models.RangeTestOption.MI: return new MeasureIndividualSetupViewModel(beaconProvider);
                case RangeTestTool.Models.RangeTestOption.SI: return new SimultaneousInterrogationSetupViewModel(beaconProvider, transceiverController);
                default:
                    // Any other value, such as an undefined cast enum, throws instead of returning
                    // null.
                    throw new ArgumentOutOfRangeException(nameof(rangeTestOption));
            }
        }
    }
}
