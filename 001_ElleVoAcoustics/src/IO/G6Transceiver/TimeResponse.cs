using ElleVo.Common.Time;
using System;
using System.Linq;
using System.Linq.Expressions;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Transceiver response for the TIME SCL command
    /// </summary>
    public class TimeResponse : G6TransceiverResponse
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Default constructor
        /// </summary>
        public TimeResponse()
        {

        }

        /// <summary>
        /// Constructor to persist the input parameters values
        /// </summary>
        /// <param name="parameterList">The parameter list</param>
        /// <param name="systemTime">The system time</param>
        public TimeResponse(ParameterList parameterList, TimeSpan systemTime)
            : base(parameterList, systemTime)
        {
            // The address is taken from after the last colon of the first field; an empty list
            // throws.
            Address = parameterList.First().Field.Split(':').Last();
            // Keeps the local receive time so it can be compared with DeviceSystemTime.
            SystemTime = systemTime;

            foreach (var parameter in parameterList)
            {
                // $TD      Returns the time at the beacon
                if (parameter.Field.StartsWith("TD"))
                {
                    // Drops the "TD" prefix and parses the fixed positions of "HH.mm.ss;dd/MM/yy".
                    var deviceTime = ParseDateTime(parameter.Field.Substring(2));

                    // Device time is treated as UTC and converted to the system time base,
                    // matching how the request converted it on the way out.
                    DeviceSystemTime = TimeController.SystemFromUtc(deviceTime);
                }
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// the responding beacon address
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// System time the response was received
        /// </summary>
        public TimeSpan SystemTime { get; set; }

        /// <summary>
        /// Responder's time
        /// </summary>
        public TimeSpan DeviceSystemTime { get; set; }

        #endregion

        #region HELPER METHODS

        /// <summary>
        /// Parse a date time in
        /// HH.mm.ss;dd/MM/yy
        /// format
        /// </summary>
        /// <param name="s"></param>
        private static DateTime ParseDateTime(string s)
        {
            // Fixed offsets: hours at 0, minutes at 3, seconds at 6, day at 9, month at 12, year
            // at 15. A shorter string throws ArgumentOutOfRangeException.
            var hours = int.Parse(s.Substring(0, 2));
            var minutes = int.Parse(s.Substring(3, 2));
            var seconds = int.Parse(s.Substring(6, 2));

            var day = int.Parse(s.Substring(9, 2));
            var month = int.Parse(s.Substring(12, 2));
            var year = int.Parse(s.Substring(15, 2));

            // Two-digit years are always placed in 2000 to 2099, so "24" becomes 2024; an invalid
            // date throws.
            return new DateTime(year + 2000, month, day, hours, minutes, seconds, DateTimeKind.Utc);
        }

        #endregion
    }
}
