using System;
using System.Windows.Controls;

namespace ElleVo.Maps3DX.Views
{
    /// <summary>
    /// The pane of one 3D map: the map control beside its tools and layers panel.
    /// </summary>
    public partial class Map3DxView : UserControl, IDisposable
    {
        public Map3DxView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the map control, which ends its background worker and its model.
        /// </summary>
        public void Dispose()
        {
            mapControl.Dispose();
        }
    }
}
