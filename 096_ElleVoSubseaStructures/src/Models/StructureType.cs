/*
 * Kinds of subsea structure; Wellhead and Tree are the latchable ones.
 */
namespace ElleVo.SubseaStructures.Models
{
	public enum StructureType
	{
		None,
		Pile,
		Wellhead,
		Mudmat,
		Initiation,
		Guidebase,
		Target,
		Tree,
		Manifold,
		Plem,
		Plet,
		GenericStructure,
		Uta,
		Sdu
	}
}
