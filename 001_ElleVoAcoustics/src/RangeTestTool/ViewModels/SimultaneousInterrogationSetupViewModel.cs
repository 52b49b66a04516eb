/*
 * Sets up a simultaneous interrogation. It reuses the multi-beacon selection from its base and
 * keeps the transceiver controller so each request can carry the common interrogation signal.
 */
using ElleVo.Acoustics.IO.G6Transceiver;
using System;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.RangeTestTool.ViewModels
{
    public class SimultaneousInterrogationSetupViewModel : MeasureMultiSetupViewModel
    {
        G6TransceiverController transceiverController;

        public SimultaneousInterrogationSetupViewModel(IBeaconService beaconProvider, G6TransceiverController transceiverController)
            :base(beaconProvider)
        {
            this.transceiverController = transceiverController;
        }

        public override G6TransceiverRequest GetRequest(TimeSpan receiveWait)
        {
            // With no source beacon, null is passed and all selected beacons are queried; with a
            // source, BeaconsToQuery leaves it out.
            return new RequestSimultaneousInterrogation(HasSourceBeacon ? SourceBeacon.Compatt6 : null, BeaconsToQuery, InterrogationCycles, transceiverController.CommonInterrogationSignal) { ReceiveWait = receiveWait, SendDiagnostics = true };
        }
    }
}
