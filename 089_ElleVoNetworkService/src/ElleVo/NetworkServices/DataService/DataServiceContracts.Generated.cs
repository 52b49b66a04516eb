/*
 * Defines the WCF data and message contracts the data service exchanges. These are ping and pong
 * pairs, sequenced request and response envelopes carrying a type name and a string argument,
 * asset records and summaries, and fault types. They also include file download and streamed
 * upload messages. Data contract types serialize their DataMember properties, while the message
 * contract types place fields in SOAP headers or the body. UploadFileRequest holds its stream and
 * closes it in Dispose.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace ElleVo.NetworkServices.DataService
{
    /// <summary>
    /// Name and Namespace are set explicitly, so the wire name and namespace stay fixed even if the
    /// CLR class or namespace is renamed.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="Ping", Namespace="")]
    public class Ping
    {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid OpId
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message
        {
            get;
            set;
        }
        
    }
    
    /// <summary>
    /// The identifier member is OperationId here but OpId in Ping, so the two serialize under
    /// different element names.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="Pong", Namespace="")]
    public class Pong
    {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid OperationId
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message
        {
            get;
            set;
        }

        
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class Request
    {
        
        /// <summary>
        /// Seq is a byte, so it holds only 0 to 255; Response uses the same field type.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte Seq
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Topic
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TypeName
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Arg
        {
            get;
            set;
        }
        
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class Response
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte Seq
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TypeName
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Arg
        {
            get;
            set;
        }
        
    }

    /// <summary>
    /// Has no data members, so only its type distinguishes it on the wire.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class AssetDeletedFault
    {
        
    }


    [System.Runtime.Serialization.DataContractAttribute()]
    public class AssetDTO
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Id
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version
        {
            get;
            set;
        } 
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XmlData
        {
            get;
            set;
        }
    }
    
    [System.Runtime.Serialization.DataContractAttribute()]
    public class AssetSummaryDTO
    {        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid Id
        {
            get;
            set;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version
        {
            get;
            set;
        }
        
    }
    
    [Serializable]
    [DataContract]
    public class FileServiceFault
    {
        /// <summary>
        /// There is no parameterless constructor; DataContractSerializer creates instances without
        /// running constructors, so deserialization still works.
        /// </summary>
        public FileServiceFault(string message)
        {
            Message = message;
        }
        
        [DataMember]
        public string Message
        {
            get;
            set;
        }
    }

    [MessageContract()]
    public class DownloadRequest
    {
        /// <summary>
        /// The file name travels in the message body rather than in a header.
        /// </summary>
        [MessageBodyMember()]
        public string FileName;
    }

    [MessageContract()]
    public class UploadFileRequest : System.IDisposable
    {
        /// <summary>
        /// MustUnderstand makes a receiver that does not process these headers fault the message;
        /// the body member holds only the stream.
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Guid Id;
        
        [MessageHeader(MustUnderstand = true)]
        public string FileName;
        
        [MessageHeader(MustUnderstand = true)]
        public string FileSignature { get; set; }

        [MessageBodyMember(Order = 1)]
        public System.IO.Stream FileStream;

        /// <summary>
        /// Closes the stream and nulls the field, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (FileStream != null)
            {
                FileStream.Close();
                FileStream = null;
            }
        }
    }
}
