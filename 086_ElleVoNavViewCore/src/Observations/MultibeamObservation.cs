/*
 * Carries a raw multibeam byte buffer tagged with its protocol and a system time. The bytes are
 * stored as a ReadOnlyMemory and are not parsed here.
 */
using System;
using System.ComponentModel;
using ElleVo.NavViewCore.Observations.ViewModels;
using ObservationViewModel = ElleVo.NavViewCore.Observations.ViewModels.ObservationViewModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Multibeam Data")]
    public class MultibeamObservation : Observation
    {
        public MultibeamObservation(TimeSpan systemTime, MultibeamProtocol protocol, ReadOnlyMemory<byte> bufferMem)
            : base(systemTime)
        {
            Protocol = protocol;
            BufferMem = bufferMem;
        }

        public override string DisplayName => "Multibeam";
        public MultibeamProtocol Protocol { get; }
        [Browsable(false)]
        public ReadOnlyMemory<byte> BufferMem { get; }

        public override ObservationViewModel GetViewModel()
        {
            // Returns null, so code that displays observations gets no view model for this type.
            return null;
        }
    }
}
