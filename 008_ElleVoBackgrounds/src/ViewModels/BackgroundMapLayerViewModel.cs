using System;
using ElleVo.Backgrounds.Models;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Backgrounds.ViewModels
{
    /// <summary>
    /// The map layer of one background: it follows the background's configuration and file
    /// changes, and draws the background at its opacity.
    /// </summary>
    public abstract class BackgroundMapLayerViewModel : MapLayerViewModel
    {
        /// <summary>
        /// Set while a load of the layers is queued, so a burst of changes queues it once.
        /// </summary>
        protected bool pending;

        private bool renderPending;

        protected BackgroundMapLayerViewModel(MapLayer mapLayer, Background background)
            : base(mapLayer)
        {
            Background = background ?? throw new ArgumentNullException(nameof(background));
            Background.ConfigChanged += OnBackgroundConfigChanged;
            Background.FileChanged += OnBackgroundFileChanged;
        }

        public Background Background { get; }

        public double Opacity { get; set; } = 1.0;

        protected abstract void LoadBackground();

        protected virtual void OnBackgroundConfigChanged(object sender, EventArgs e)
        {
        }

        protected virtual void OnBackgroundFileChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Queues one render of the layer at the current opacity.
        /// </summary>
        protected void InvokeRender()
        {
            if (renderPending)
                return;

            renderPending = true;
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    MapLayer.Opacity = Opacity;
                    MapLayer.Render();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                }
                finally
                {
                    renderPending = false;
                }
            });
        }

        public override void Dispose()
        {
            Background.ConfigChanged -= OnBackgroundConfigChanged;
            Background.FileChanged -= OnBackgroundFileChanged;
            base.Dispose();
        }
    }
}
