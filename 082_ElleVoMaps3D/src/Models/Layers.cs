/*
 * Declares two LayerControl subclasses whose constructors only pass the name and Map3D on to the
 * base constructor.
 */
using Caliburn.Micro;
using System.Windows;

namespace ElleVo.Maps3D.Models
{
    public class SimpleLayerControl : LayerControl
    {
        public SimpleLayerControl(string name, Map3D map3D) : base(name, map3D)
        {
            
        }
    }

    /// <summary>
    /// Its code matches SimpleLayerControl's, so the two differ only as distinct types.
    /// </summary>
    public class SimpleLayerControlNoLabel : LayerControl
    {
        public SimpleLayerControlNoLabel(string name, Map3D map3D) : base(name, map3D)
        {

        }
    }

}
