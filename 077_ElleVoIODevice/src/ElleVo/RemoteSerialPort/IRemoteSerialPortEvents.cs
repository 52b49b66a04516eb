/*
 * The callback contract the service uses to push received serial bytes, stamped with UTC time, to
 * the client.
 */
using System;
using System.ServiceModel;

namespace ElleVo.RemoteSerialPort
{
    [ServiceContract]
    public interface IRemoteSerialPortEvents
    {
        [OperationContract(IsOneWay = true)]
        void OnReceive(DateTime utcTime, byte[] data);
    }
}
