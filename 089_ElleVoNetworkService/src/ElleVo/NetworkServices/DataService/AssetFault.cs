/*
 * A data contract carrying one serialized fault message string, which is set through its
 * constructor.
 */
using System.Runtime.Serialization;

namespace ElleVo.NetworkServices.DataService
{
    [DataContract]
    public class AssetFault
    {
        [DataMember]
        public string FaultMessage;

        public AssetFault(string msg) =>
            FaultMessage = msg;
    }
}
