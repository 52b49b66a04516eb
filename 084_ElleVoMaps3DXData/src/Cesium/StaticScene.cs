/*
 * A static scene: geodesy settings plus the lists of models and tubes it contains.
 */
using System.Collections.Generic;

namespace ElleVo.Maps3DX.Data.Cesium
{
    public class StaticScene
    {
        public Geodesy Geodesy { get; set; }

        /// <summary>
        /// The lists themselves cannot be replaced, but callers add items to them directly.
        /// </summary>
        public List<StaticModel> Models { get; } = new List<StaticModel>();

        public List<StaticTube> Tubes { get; } = new List<StaticTube>();
    }
}
