/*
 * Duplex WCF publish/subscribe contract: a client calls Subscribe to obtain an integer id and
 * passes it to Publish, PublishBytes, Command and Unsubscribe, while the service calls back
 * through IPubSubCallback.
 */
using System;
using System.ServiceModel;

namespace ElleVo.NetworkServices.DataService {

	[ServiceContract]
	public interface IPubSubCallback {
		[OperationContract(IsOneWay = true)]
		void OnPublish(Guid topicId, string typeName, string arg);

		[OperationContract(IsOneWay = true)]
		void OnPublishBytes(Guid topicId, string typeName, byte[] arg);

		/// <summary>
		/// Unlike the one-way publish callbacks, OnCommand is request-reply, so the caller waits
		/// for the Response.
		/// </summary>
		[OperationContract]
		Response OnCommand(Guid topicId, Request request);
	}

	[ServiceContract(CallbackContract = typeof(IPubSubCallback))]
	public interface IPubSubService {

		[OperationContract]
		int Subscribe();

		[OperationContract(IsOneWay = true)]
		void Unsubscribe(int clientId);

		[OperationContract(IsOneWay = true)]
		void Heartbeat();

		[OperationContract(IsOneWay = true)]
		void Publish(int clientId, Guid topicId, string typeName, string arg);

		[OperationContract(IsOneWay = true)]
		void PublishBytes(int clientId, Guid topicId, string typeName, byte[] arg);

		[OperationContract]
		Response Command(int clientId, Guid topicId, Request request);

		[OperationContract]
		Pong Ping(Ping ping);
	}
}
