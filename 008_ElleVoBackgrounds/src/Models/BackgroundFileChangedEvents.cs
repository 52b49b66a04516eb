using System;
using ElleVo.Common.Cad;

namespace ElleVo.Backgrounds.Models
{
    /// <summary>
    /// Event args for AutoCadBackground (DWG) layer events.
    /// </summary>
    public class LayerAddedEventArgs : EventArgs
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the LayerAddedEventArgs class.
        /// </summary>
        public LayerAddedEventArgs(CadLayer layer)
        {
            // Raised once per layer as it arrives from the loader, after saved overrides have been
            // applied and the layer has been added to CadLayers.
            LayerAdded = layer;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// The layer that was added to the DWG.
        /// </summary>
        public CadLayer LayerAdded { get; set; }

        #endregion
    }

    /// <summary>
    /// Event args for AutoCadBackground (DWG) layer events.
    /// </summary>
    public class LayersClearedEventArgs : EventArgs
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the LayersClearedEventArgs class.
        /// </summary>
        public LayersClearedEventArgs()
        {
        }

        #endregion
    }
}
