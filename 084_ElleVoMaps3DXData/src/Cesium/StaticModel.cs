/*
 * A named model file paired with its placement; the placement is fixed at construction, while the
 * name and path can be changed later.
 */
using ElleVo.Maps3DX.Data.Models;

namespace ElleVo.Maps3DX.Data.Cesium
{
    public class StaticModel
    {
        /// <summary>
        /// The placement is stored as given and cannot be replaced, because ModelPositioning has
        /// only a getter.
        /// </summary>
        public StaticModel(string name, string filePath, ModelPositioning modelPositioning)
        {
            this.Name = name;
            this.FilePath = filePath;
            this.ModelPositioning = modelPositioning;
        }

        public string Name { get; set; }
        public string FilePath { get; set; }
        public ModelPositioning ModelPositioning { get; }
    }
}
