/*
 * Shows a Line3D as a tube layer inside a 3D map group layer. Construction records the dispatcher
 * of the creating thread and queues the first drawing on it. After that, config changes only set a
 * dirty flag, and the next Update call disposes the current layer and queues a rebuild. The queued
 * work creates the tube when the line is valid and visible, updates an existing layer in place, or
 * disposes it when the data has become invalid. Dispose unsubscribes from the line and disposes
 * any layer.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Line3DConnection;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.ConnectionService.Line3DConnection.ViewModels
{
    #region Line3DMap3DxViewModel

    /// <summary>
    /// Metadata class to control layer display
    /// </summary>

    internal class Line3DMap3DxViewModel : IUpdateable3DxMapItem, IDisposable
    {
        private ElleVo.Line3DConnection.Line3D line3D;
        private GroupLayer parentGroupLayer;
        private DataLayer layer= null;
        private Dispatcher dispatcher;
        protected static readonly TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000);
        private Color color;
        

        /// <summary>
        /// Constructor
        /// </summary>
        public Line3DMap3DxViewModel(GroupLayer parentGroupLayer, ElleVo.Line3DConnection.Line3D line3D)
        {
            if (line3D == null) { throw new ArgumentNullException(nameof(line3D)); }

            this.parentGroupLayer=parentGroupLayer;

            this.line3D = line3D;
            // All layer work is queued to this dispatcher, the one of the constructing thread,
            // whatever thread later calls Update.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            UpdateLine();

            line3D.ConfigChanged += OnLine3DConfigChanged;
        }

        public Guid Id => this.line3D.Id;

        /// <summary>
        /// Set by ConfigChanged and cleared by Update, so several changes between two updates cause
        /// a single rebuild.
        /// </summary>
        private bool isDirty = false;

        private void OnLine3DConfigChanged(object sender, EventArgs e)
        {
            this.isDirty = true;
        }

        private void Clear()
        {
            this.layer?.Dispose();
            this.layer = null;
        }


        private void UpdateLine()
        {
            // Without a parent group layer nothing is queued, and since the parent is set only in
            // the constructor, such an instance never draws.
            if(this.parentGroupLayer==null) { return; }
            try
            {
                this.dispatcher.BeginInvoke(new Action(() =>
                {

                    
                    if(this.line3D==null) { return; }
                    // A line that is invalid or hidden counts as having no data: it never creates
                    // a layer and it disposes an existing one.
                    var isDataValid = this.line3D!=null && this.line3D.IsValid && this.line3D.Graphics3D.IsVisible;

                    var points = string.Join(",", this.line3D.Points.Select(s => $"{s.X} {s.Y} {s.Z} valid: {isDataValid}"));
                    System.Diagnostics.Trace.WriteLine(points);


                    // Update clears the layer before queueing, so a rebuild normally lands in this
                    // create branch; the update-in-place branch runs only if a layer exists when
                    // the queued work runs.
                    if (this.layer == null)//create layer
                    {
                        if (isDataValid)
                        {
                            this.layer = MapLayersHelper.AddTubeLayer(this.parentGroupLayer, this.line3D.Id, this.line3D.Name, this.line3D.Points
                                , this.line3D.Graphics3D.Diameter.Projected2DValue//already projected to world coordinates
                                , this.color);
                        }
                    }
                    else//update layer
                    {
                        if (!isDataValid)
                        {
                            this.layer.Dispose();
                            this.layer = null;
                        }
                        else
                        {
                            System.Diagnostics.Trace.WriteLine("Update line connection " + this.line3D.Name + " with " + points);
                            MapLayersHelper.UpdateTubeAttributes(layer, this.line3D.Points, this.line3D.Graphics3D.Diameter.Projected2DValue, this.color);  
                        }
                    }
                }));
            }
            catch (Exception ex) { System.Diagnostics.Trace.WriteLine("Error updating 3d line", ex.Message); }
        }


        #region IDisposable

        public void Dispose()
        {
            this.line3D.ConfigChanged -= OnLine3DConfigChanged;
            this.layer?.Dispose();
        }

        #endregion

        #region IUpdateable3DxMapItem

        /// <summary>
        /// Does nothing unless a config change arrived since the last call; the flag is reset in
        /// finally, so a failing rebuild is not retried until the next change.
        /// </summary>
        public void Update()
        {
            System.Diagnostics.Trace.WriteLine("updating Line3Dx Map item");
            if (this.isDirty)
            {
                try
                {
                    this.Clear();
                    this.UpdateLine();
                }
                catch (Exception ex) { System.Diagnostics.Trace.WriteLine("Error updating Line3Dx Map: "+ex.Message); }
                finally { this.isDirty = false; }
            }
        }
        #endregion IUpdateable3DxMapItem


        #endregion Line3DMap3DxViewModel
    }
}
