/*
 * Parses the reply to a measure-range request: it takes the unit's address and builds one
 * ReceiveSignals from the first parameter, and TravelTime reads through to it.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using System;
using System.Linq;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class MeasureRangeResponse : G6TransceiverResponse
    {
        public MeasureRangeResponse(ParameterList parameterList, TimeSpan systemTime)
            : base(parameterList, systemTime)
        {
            DateTime utcTime = TimeController.UtcFromSystem(systemTime);

            // Keeps the first four characters after the last colon, e.g. "X:0105;..." gives
            // "0105"; fewer than four characters throws ArgumentOutOfRangeException.
            Address = parameterList.First().Field.Split(':').Last().Substring(0, 4);

            string measurementData = parameterList.First().Field.Split(';').Last();

            // The whole first parameter is passed on, so ReceiveSignals does its own parsing of
            // the measurement part.
            ReceiveSignal = new ReceiveSignals(parameterList.First());
        }

        public string Address { get; set; }
        public SensorError Error { get; set; }
        public ReceiveSignals ReceiveSignal { get; set; }
        public TimeSpan TravelTime { get { return ReceiveSignal.TravelTime; } }
    }
}
