/*
 * Surfaces three fields from the header of the LAS telegram inside a LasTelegramObservation: the
 * global encoding, the point data record format and the number of point records. Each read walks
 * from the observation to LasTelegram to Header, so a null at any step throws. The class declares
 * no Update override.
 */
using System.ComponentModel;
using ElleVo.Common.Las.Core;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("LAS Telegram")]
    public class LasTelegramObservationViewModel : ObservationViewModel
    {
        public LasTelegramObservationViewModel(LasTelegramObservation observation)
            : base(observation)
        {
        }

        private LasTelegramObservation LasTelegramObservation =>
            observation as LasTelegramObservation;
        
        [Category("Properties")]
        [DisplayName("Global encoding")]
        public GlobalEncoding GlobalEncoding => LasTelegramObservation.LasTelegram.Header.GlobalEncoding;
        
        /// <summary>
        /// The point data record format is a single byte exposed as is, and the record count is an
        /// unsigned 64-bit value.
        /// </summary>
        [Category("Properties")]
        [DisplayName("Point Record Format")]
        public byte PointRecordFormat => LasTelegramObservation.LasTelegram.Header.PointDataRecordFormat;
        
        [Category("Properties")]
        [DisplayName("Number of point records")]
        public ulong NumberOfPointRecords => LasTelegramObservation.LasTelegram.Header.NumberOfPointRecords;
    }
}
