/*
 * Structure kinds valued 0 to 13 with None as 0; Uta and Sdu are 12 and 13.
 */
namespace ElleVo.NavViewCore.Structures;

public enum StructureDtoType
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
    Sdu,
}
