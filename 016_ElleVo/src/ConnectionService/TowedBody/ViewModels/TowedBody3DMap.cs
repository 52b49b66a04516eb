/*
 * Ties a towed body to a 3D map layer and keeps the layer's display name in step with the body's
 * name. Config and state handlers post their work to the dispatcher captured at construction, so
 * the layer is only touched on that thread. Dispose detaches both handlers from the towed body.
 */
using System;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Maps3D.Models;

namespace ElleVo.ConnectionService.TowedBody.ViewModels
{
    internal class TowedBody3DMap : IDisposable
    {
        #region private fields

        protected static TimeSpan MinUpdateInterval = TimeSpan.FromMilliseconds(1000);

        private readonly LayerControl layer;
        private readonly Dispatcher dispatcher;

        #endregion

        #region construction

        public TowedBody3DMap(LayerControl layer, TowedBody.Models.TowedBody towedBody)
        {
            this.layer = layer ?? throw new ArgumentNullException(nameof(layer));
            TowedBody = towedBody ?? throw new ArgumentNullException(nameof(towedBody));

            // Dispatcher.CurrentDispatcher belongs to the thread running the constructor, so later
            // layer updates are queued to that thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            
            // The name is set once before subscribing, so the layer has a name even if
            // ConfigChanged never fires.
            HandleConfigChanged();
            
            towedBody.ConfigChanged += OnConfigChanged;
            towedBody.StateChanged += OnStateChanged;            
        }
        
        #endregion

        #region public properties       

        public TowedBody.Models.TowedBody TowedBody { get; }

        public Guid Id => TowedBody.Id;

        #endregion

        #region event handlers

        private void OnConfigChanged(object sender, EventArgs e)
        {
            // Posting without blocking keeps the thread that raised ConfigChanged from waiting on
            // the dispatcher.
            dispatcher.InvokeWithoutBlocking(HandleConfigChanged);
        }

        private void HandleConfigChanged()
        {
            try
            {                
                layer.DisplayName = this.TowedBody.Name;                                   
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(HandleStateChanged);
        }

        private void HandleStateChanged()
        {                    
        }
        
        #endregion

        /// <summary>
        /// Removes the same two handlers added in the constructor, so the towed body no longer
        /// keeps this object reachable through its events.
        /// </summary>
        public void Dispose()
        {
            this.TowedBody.ConfigChanged -= OnConfigChanged;
            this.TowedBody.StateChanged -= OnStateChanged;            
        }
    }
}
