/*
 * Builds the transceiver request for an individual measurement, using the source beacon, queried
 * beacons and interrogation cycles chosen through the multi-setup base view model.
 */
using ElleVo.Acoustics.IO.G6Transceiver;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.Acoustics.RangeTestTool.ViewModels
{
    public class MeasureIndividualSetupViewModel : MeasureMultiSetupViewModel
    {
        public MeasureIndividualSetupViewModel(IBeaconService beaconProvider) : base(beaconProvider)
        {
        }

        public override G6TransceiverRequest GetRequest(TimeSpan receiveWait)
        {
            // The source beacon is passed as null when none is set, and diagnostics are requested
            // on every request built here.
            return new RequestMeasureIndividual(HasSourceBeacon ? SourceBeacon.Compatt6 : null, BeaconsToQuery, InterrogationCycles) { ReceiveWait = receiveWait, SendDiagnostics = true };
        }
    }
}
