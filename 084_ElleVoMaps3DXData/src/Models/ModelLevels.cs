using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElleVo.Maps3DX.Data.Models
{
    /// <summary>
    /// The detail levels of one model, coarsest at index 0; ModelPath is the file they were read
    /// from, or null when they were built in code.
    /// </summary>
    public class ModelLevels : ReadOnlyCollection<ModelTile>
    {
        public ModelLevels(IList<ModelTile> levels, string modelPath = null)
            : base(levels)
        {
            ModelPath = modelPath;
        }

        public string ModelPath { get; }
    }
}
