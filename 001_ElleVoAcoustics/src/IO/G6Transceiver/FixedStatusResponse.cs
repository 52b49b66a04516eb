/*
 * Turns a parsed fixed-status reply into a FixedStatus model and the address of the unit that
 * replied. The constructor reads the address from the first parameter and creates a FixedStatus
 * stamped with the UTC time converted from systemTime. It then walks every parameter and, by the
 * field's leading letters, fills identity strings or builds sensor description objects from the
 * whole field. Fields that match no prefix are ignored, and a repeated prefix overwrites the
 * earlier value.
 */
using ElleVo.Acoustics;
using ElleVo.Acoustics.Models;
using System;
using System.Linq;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class FixedStatusResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Leaves Address and FixedStatus null; only the parsing constructor fills them.
        /// </summary>
        public FixedStatusResponse()
        { }

        public FixedStatusResponse(ParameterList parameterList, TimeSpan systemTime)
                    : base(parameterList, systemTime)
        {

            // Takes the text after the last colon of the first field, e.g. "AB:0105" gives "0105";
            // a field without a colon is returned whole, and an empty list makes First() throw.
            Address = parameterList.First().Field.Split(':').Last();
            
            FixedStatus = new Models.FixedStatus(TimeController.UtcFromSystem(systemTime));

            foreach (Parameter parameter in parameterList)
            {
                if (parameter.Field.StartsWith("U"))
                {
                    FixedStatus.UID = parameter.Field.Substring(1);
                }
                else if (parameter.Field.StartsWith("FL"))
                {
                    // This parameter is always the first one.
                    // We already have it.
                }
                else if (parameter.Field.StartsWith("FV"))
                {
                    FixedStatus.FirmwareVersion = parameter.Field.Substring(2);
                }
                else if (parameter.Field.StartsWith("PV"))
                {
                    FixedStatus.ProtocolVersion = parameter.Field.Substring(2);
                }
                else if (parameter.Field.StartsWith("TDR"))
                {
                    // TDR must be tested before the bare T below, because the else-if chain takes
                    // the first match and a transducer field would otherwise be read as a
                    // temperature sensor.
                    FixedStatus.Transducer = new Transducer(parameter.Field);
                }
                else if (parameter.Field.StartsWith("T"))
                {
                    // Catches every remaining field that starts with T, so any new T-prefixed
                    // field has to be tested above this branch.
                    FixedStatus.TemperatureSensor = new TemperatureSensor(parameter.Field);
                }
                else if (parameter.Field.StartsWith("PR"))
                {
                    FixedStatus.PressureSensor = new PressureSensor(parameter.Field);
                }
                else if (parameter.Field.StartsWith("INC"))
                {
                    FixedStatus.Inclinometer = new Inclinometer(parameter.Field);
                }
                else if (parameter.Field.StartsWith("SV"))
                {
                    FixedStatus.SoundVelocimeter = new SoundVelocimeter(parameter.Field);
                }
                else if (parameter.Field.StartsWith("HRP"))
                {
                    FixedStatus.Gyro = new Gyro(parameter.Field);
                }
            }
        }

        public string Address { get; set; }
        public FixedStatus FixedStatus { get; set; }
    }
}
