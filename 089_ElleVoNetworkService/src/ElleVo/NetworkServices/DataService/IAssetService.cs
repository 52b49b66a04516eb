/*
 * WCF contract for asset records keyed by Guid: add, update, remove and unremove, per-type
 * summaries, single lookup, a test call and a minimum row version.
 */
using System;
using System.ServiceModel;

namespace ElleVo.NetworkServices.DataService {
	[ServiceContract]
	public interface IAssetService {
		/// <summary>
		/// Only AddAsset also declares AssetDeletedFault; GetAssetsSummary and GetMinRowVersion
		/// declare no typed faults.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(AssetFault))]
		[FaultContract(typeof(AssetDeletedFault))]
		string AddAsset(Guid typeId, AssetDTO item);

		[OperationContract]
		[FaultContract(typeof(AssetFault))]
		string UpdateAsset(Guid typeId, AssetDTO item);

		[OperationContract]
		[FaultContract(typeof(AssetFault))]
		void RemoveAsset(Guid id);

		[OperationContract]
		[FaultContract(typeof(AssetFault))]
		void UnremoveAsset(Guid id);

		[OperationContract]
		AssetSummaryDTO[] GetAssetsSummary(Guid typeId);

		[OperationContract]
		[FaultContract(typeof(AssetFault))]
		AssetDTO GetAsset(Guid id);

		[OperationContract]
		[FaultContract(typeof(AssetFault))]
		bool Test();

		[OperationContract]
		string GetMinRowVersion();
	}
}
