/*
 * Pairs a level number with its mesh content and geometric error; the content list is stored as
 * passed in.
 */
using System.Collections.Generic;

namespace ElleVo.Maps3DX.Data.Models
{
    public class ModelTile
    {
        public ModelTile(int level, IList<MeshData> content, double geometricError)
        {
            Level = level;
            Content = content;
            GeometricError = geometricError;
        }

        public int Level { get; }

        public IList<MeshData> Content { get; }

        public double GeometricError { get; }
    }
}
