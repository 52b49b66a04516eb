/*
 * Draws a Line3D as one polyline entity on a 2D map entity layer, projecting each point's real
 * coordinates to map coordinates. The polyline is refreshed on ConfigChanged. After a projection
 * change, a single re-projection and render is queued on the layer's dispatcher. Dispose removes
 * the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Line3DConnection.ViewModels
{
    sealed class Line3DMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        public Line3DMapEntityLayerViewModel(Line3D line3D, MapEntityLayer entityLayer, System.Xml.Linq.XElement configElement = null)
            : base(entityLayer)
        {
            // The entity's UniqueName is the line object itself, not its name.
            lineEntity = new MapPolylineEntity(entityLayer.Map)
            {
                UniqueName = line3D,
            };
            UpdateLine(line3D);
            AddMapEntity(lineEntity);

            // The saved configuration, if any, is applied after the entity is added and before the
            // first layer render.
            FromXElement(configElement);

            base.EntityLayer.Render();

            // UpdateLine above uses the parameter, so the field is set only now, just before the
            // event subscription.
            this.line3D = line3D;
            line3D.ConfigChanged += OnConfigChanged;
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            entityLayer.LayerName = line3D.Name;
            UpdateLine(line3D);
        }

        public override void HandleProjectionChanged()
        {
            InvokeRender();
        }

        private void InvokeRender()
        {
            // The pending flag merges repeated projection changes into one queued render until
            // that render has run.
            if (pending)
                return;

            pending = true;

            EntityLayer.Dispatcher.InvokeWithoutBlocking(() =>
            {
                try
                {
                    UpdateLine(line3D);
                    entityLayer.Render();
                }
                catch
                {
                }
                finally
                {
                    // Cleared in finally so that a render whose exception was discarded does not
                    // block later ones.
                    pending = false;
                }
            });
        }

        private void UpdateLine(Line3D item)
        {
            if (item != null)
            {
                // Each point is reduced to 2D by ToPoint and then mapped through the current
                // Projection; for an empty line, Origin becomes the default Point.
                var list = new List<Point>(
                    item.Points.Select(i => Projection.RealToMap(i.ToPoint())));

                lineEntity.Points = list;
                lineEntity.Origin = list.FirstOrDefault();
                lineEntity.UpdateConfig(item.Graphics.LineConfig);
                lineEntity.Render();
            }
            else
            {
                // A null line clears the polyline's points and renders it empty.
                lineEntity.Points = null;
                lineEntity.Render();
            }
        }

        public override void Dispose()
        {
            line3D.ConfigChanged -= OnConfigChanged;
            base.Dispose();
        }

        static readonly TimeSpan LayerHalfLife = TimeSpan.FromSeconds(30.0);

        private readonly Line3D line3D;
        private readonly MapPolylineEntity lineEntity;
        private bool pending;
    }
}
