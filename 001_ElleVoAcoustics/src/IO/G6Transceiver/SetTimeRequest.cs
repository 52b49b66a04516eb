using System;
using System.Globalization;
using System.Linq;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;
using System.Text;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Request to set a device time
    /// </summary>
    public class SetTimeRequest : G6TransceiverRequest
    {
        #region Constructors

        /// <summary>
        /// Default constructor so transceiver time is set by default
        /// </summary>
        public SetTimeRequest()
        {
            // If Beacon property is null then transceiver time is set
            this.Beacon = null;
        }

        /// <summary>
        /// Constructor to persist the <see cref="SystemTime"/> 
        /// and <see cref="Beacon"/>
        /// </summary>
        /// <param name="beacon"></param>
        /// <param name="systemTime"></param>
        public SetTimeRequest(Compatt6 beacon, TimeSpan systemTime)
        {
            // SystemTime set here is converted to UTC and sent as the TD parameter; leaving it
            // null sends TIME with no TD, which sets nothing.
            this.Beacon = beacon;
            this.SystemTime = systemTime;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Time to be set
        /// </summary>
        public TimeSpan? SystemTime { get; set; }

        /// <summary>
        /// Device to be set
        /// </summary>
        public Compatt6 Beacon { get; private set; }

        #endregion

        #region Overrides of G6TransceiverRequest

        /// <summary>
        /// Description attached to request
        /// </summary>
        public override string Description
        {
            get
            {
                return "Request Device Time Set";
            }
        }

        /// <summary>
        /// Retrieves a string representation of the request
        /// with proper SCL requests
        /// </summary>
        /// <returns>A SCL formatted string</returns>
        public override string GetRequestString()
        {
            var requestString = new StringBuilder("TIME:");

            // Without a beacon the command goes to the transceiver itself.
            if (this.Beacon != null)
            {
                /* Append the beacon address to the request string */
                requestString.SCLAppendAddress(this.Beacon);
            }

            // Null leaves out TD entirely, so TIME becomes a query rather than a set.
            if(this.SystemTime != null)
            {
                /* Convert to UTC */
                var utcTime = TimeController.UtcFromSystem(this.SystemTime.Value);
                /* Create time format for transcever
                  HH.MM.SS;DD/MM/YY          */
                var timeString = utcTime.ToString("HH.mm.ss;dd/MM/yy", CultureInfo.InvariantCulture);
                /* Append to request string */
                requestString.SCLAppendParameter("TD", timeString);
            }

            return requestString.ToString();
        }

        /// <summary>
        /// ID for this command
        /// </summary>
        public override string CommandId
        {
            get
            {
                return "TIME";
            }
        }

        /// <summary>
        /// Response of the transceiver to be set
        /// </summary>
        public TimeResponse TimeResponse { get; private set; }

        /// <summary>
        /// Sets the <see cref="TimeResponse"/> with the given
        /// <see cref="G6TransceiverResponse"/> received from the transmitter
        /// </summary>
        /// <param name="response"></param>
        /// <returns>True in all cases</returns>
        /// <exception cref="ArgumentException"></exception>
        public override bool SetResponse(G6TransceiverResponse response)
        {
            // Throws on any reply type other than TimeResponse.
            this.TimeResponse = response as TimeResponse;
            if(this.TimeResponse == null)
            {
                throw new ArgumentException();
            }
            return true;
        }

        /// <summary>
        /// returns True if the <see cref="TimeResponse"/> is null because
        /// that indicates a time set has not occured or the
        /// <see cref="ResponseStatus"/> is not Good
        /// </summary>
        /// <returns></returns>
        public override bool RequiresRetry()
        {
            // Retries when no reply has arrived or the reply carries a transceiver error.
            return this.TimeResponse == null || this.TimeResponse.ResponseStatus != ResponseStatus.Good;
        }

        #endregion
    }
}
