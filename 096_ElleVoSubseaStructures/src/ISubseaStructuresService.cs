namespace ElleVo.SubseaStructures
{
	/// <summary>
	/// The one service that holds structures, jumpers, cats and pressure caps, as the module
	/// exports it to the network client, the explorer and the target provider.
	/// </summary>
	public interface ISubseaStructuresService : IStructuresService, IJumpersService, ICatsService, IPressureCapsService
	{
	}
}
