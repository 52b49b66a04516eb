/*
 * Carries the layer for the added and removed events. The constructor rejects null with
 * ArgumentNullException, so handlers always receive a layer.
 */
using System;

namespace ElleVo.Gis.Layers
{
    internal class GisLayerEventArgs : EventArgs
    {
        public GisLayerEventArgs(IGisLayer value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            GisLayer = value;
        }

        public IGisLayer GisLayer { get; private set; }
    }
}
