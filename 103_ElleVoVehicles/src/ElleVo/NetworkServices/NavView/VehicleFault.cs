/*
 * Defines the fault payloads the vehicle service declares: one carrying a message, and an empty
 * marker type.
 */
#region Using Directives

using System.Runtime.Serialization;

#endregion

namespace ElleVo.NetworkServices.NavView
{
    //---------------------------------------------------------
    [DataContract]
    public class VehicleFault
    {
        /// <summary>
        /// A public field works here because DataMember serializes fields as well as properties.
        /// </summary>
        [DataMember]
        public string FaultMessage;

        public VehicleFault(string msg)
        {
            FaultMessage = msg;
        }
    }

    //---------------------------------------------------------
    [DataContract]
    public class VehicleDeletedFault
    {
    }
}
