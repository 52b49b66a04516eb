/*
 * Converts the NavViewCore structure DTO enum into the model's StructureType, mapping each listed
 * DTO case to the value of the same name.
 */
using ElleVo.NavViewCore.Structures;
using System;

namespace ElleVo.SubseaStructures.Models
{
    internal static class StructureTypeExtensions
    {
        /// <summary>
        /// Each of the fourteen listed DTO values maps to its namesake by name. The mapping does
        /// not rely on the two enums sharing numeric values.
        /// </summary>
        public static StructureType ToStructureType(this StructureDtoType value)
        {
            switch (value)
            {
                case StructureDtoType.None:
                    return StructureType.None;
                case StructureDtoType.Pile:
                    return StructureType.Pile;
                case StructureDtoType.Wellhead:
                    return StructureType.Wellhead;
                case StructureDtoType.Mudmat:
                    return StructureType.Mudmat;
                case StructureDtoType.Initiation:
                    return StructureType.Initiation;
                case StructureDtoType.Guidebase:
                    return StructureType.Guidebase;
                case StructureDtoType.Target:
                    return StructureType.Target;
                case StructureDtoType.Tree:
                    return StructureType.Tree;
                case StructureDtoType.Manifold:
                    return StructureType.Manifold;
                case StructureDtoType.Plem:
                    return StructureType.Plem;
                case StructureDtoType.Plet:
                    return StructureType.Plet;
                case StructureDtoType.GenericStructure:
                    return StructureType.GenericStructure;
                case StructureDtoType.Uta:
                    return StructureType.Uta;
                case StructureDtoType.Sdu:
                    return StructureType.Sdu;
                // Any other value, such as an out-of-range integer cast to the enum or a DTO
                // member without a case here, throws with the parameter name and the offending
                // value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
