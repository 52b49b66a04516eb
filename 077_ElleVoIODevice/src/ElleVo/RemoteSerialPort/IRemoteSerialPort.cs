/*
 * A WCF duplex contract for driving a serial port through a service. Received bytes come back
 * through the IRemoteSerialPortEvents callback, not as a reply.
 */
using System.ServiceModel;

namespace ElleVo.RemoteSerialPort
{
    [ServiceContract(CallbackContract = typeof(IRemoteSerialPortEvents))]
    public interface IRemoteSerialPort
    {
        /// <summary>
        /// One-way, so the client sends and does not wait for a reply.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Heartbeat();

        [OperationContract]
        string[] GetAvailablePorts();

        [OperationContract]
        bool Open( SerialPortConfig config );

        [OperationContract]
        void Close();

        [OperationContract]
        bool BeginReceive();

        [OperationContract]
        bool EndReceive();

        [OperationContract]
        void Write(byte[] data);
    }
}
