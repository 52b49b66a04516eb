/*
 * WCF contract for Guid-keyed files: streaming a file out, removing it, uploading through a
 * request message and checking existence against a signature, each declaring FileServiceFault.
 */
using System;
using System.IO;
using System.ServiceModel;

namespace ElleVo.NetworkServices.DataService {
	[ServiceContract]
	public interface IFileService {

		[OperationContract]
		[FaultContract(typeof(FileServiceFault))]
		Stream GetFile(Guid id);

		[OperationContract]
		[FaultContract(typeof(FileServiceFault))]
		void RemoveFile(Guid id);

		[OperationContract]
		[FaultContract(typeof(FileServiceFault))]
		void UploadFile(UploadFileRequest request);

		[OperationContract]
		[FaultContract(typeof(FileServiceFault))]
		bool FileExists(Guid id, string fileSignature);
	}
}
