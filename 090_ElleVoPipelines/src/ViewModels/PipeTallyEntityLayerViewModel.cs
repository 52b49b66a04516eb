/*
 * Draws one pipe tally on a map layer. Each section gets a labelled symbol at its calculated
 * point. An optional red band marks the span between the allowed cut points around the target, and
 * a green marker at the target station carries a distance text. The PipeTally setter moves the
 * ConfigChanged and Graphics.Changed subscriptions from the old tally to the new one. Both events
 * lead to UpdateWelds, which clears the layer and rebuilds every entity from the tally's current
 * state. Config changes go through the dispatcher at Background priority and may also rename the
 * layer. Dispose sets PipeTally to null so the handlers are detached before the base cleanup.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Pipelines.Models;
using ElleVo.ResourceLibrary;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipeTallyEntityLayerViewModel : MapEntityLayerViewModel
    {
        private PipeTally pipeTally;
        private MapSymbolCollectionEntity weldsEntity;

        public PipeTallyEntityLayerViewModel(PipeTally pipeTally, MapEntityLayer layer, XElement configElement = null) : base(layer)
        {
            // Assigning through the property rather than the field subscribes to the tally's
            // events.
            PipeTally = pipeTally;

            UpdateWelds();

            FromXElement(configElement);

            EntityLayer.Render();
        }

        [Browsable(false)]
        public PipeTally PipeTally
        {
            get
            {
                return pipeTally;
            }
            set
            {
                // Assigning the same instance returns early, so the handlers are never attached
                // twice.
                if (pipeTally == value) return;

                if (pipeTally != null)
                {
                    pipeTally.ConfigChanged -= OnPipeTalliesChanged;
                    pipeTally.Graphics.Changed -= OnPipeTallyGraphicsChanged;
                }

                pipeTally = value;

                if (pipeTally != null)
                {
                    pipeTally.ConfigChanged += OnPipeTalliesChanged;
                    pipeTally.Graphics.Changed += OnPipeTallyGraphicsChanged;
                }

            }
        }

        private void OnPipeTallyGraphicsChanged(object sender, EventArgs e)
        {
            UpdateWelds();
        }

        private void OnPipeTalliesChanged(object sender, EventArgs e)
        {
            // The update is routed through the dispatcher at Background priority, because it
            // touches the layer name and map entities.
            currentDispatcher.InvokeIfRequired(() =>
            {
                // The layer is renamed only when the tally's name differs from the current layer
                // name.
                if (pipeTally.Name != EntityLayer.Name)
                {
                    entityLayer.LayerName = pipeTally.Name;
                }
                UpdateWelds();
            }, DispatcherPriority.Background);
        }

        private void UpdateWelds()
        {
            // Clearing first means each call redraws from scratch, so repeated change events do
            // not stack duplicate symbols.
            entityLayer.Clear();

            try
            {
                foreach (PipeTallySection s in pipeTally.Sections)
                {
                    MapLabeledSymbolEntity symbol = new MapLabeledSymbolEntity(EntityLayer.Map);
                    symbol.UpdateConfig(pipeTally.Graphics.SymbolConfig);

                    // A section with an anchored end weld gets SymbolC and an "(Anchored)" suffix.
                    // Other sections use the symbol chosen in the tally's graphics config.
                    if (s.EndWeldAnchoredLocation != null)
                    {
                        symbol.SymbolType = EntitySymbolType.SymbolC;
                        symbol.Label = $"{s.StalkWeldId} - {Station.Format(s.StationOnLine, decimalPlaces: -1)} (Anchored)";
                    }
                    else
                    {
                        symbol.SymbolType = pipeTally.Graphics.SymbolConfig.Symbol.Symbol;
                        symbol.Label = $"{s.StalkWeldId} - {Station.Format(s.StationOnLine, decimalPlaces: -1)}";
                    }

                    symbol.Origin = Projection.ProjectToMap(s.CalculatedPointOnLine);

                    AddMapEntity(symbol);
                }

                string distanceText = string.Empty;

                // The cut band and the distance text are only built when at least one section has
                // a positive grid distance to the target.
                if (pipeTally.Sections.Any(m => m.GridDistanceToTarget > Length.Empty))
                {
                    // Picks the first section whose distance equals the smallest positive
                    // distance, the nearest one on the positive side. For example, with distances
                    // -3, -1, 2 and 5 m it picks the section at 2 m.
                    PipeTallySection cutAfterSection = pipeTally.Sections.FirstOrDefault(s => s.GridDistanceToTarget == pipeTally.Sections.Where(t => t.GridDistanceToTarget > Length.Empty).Min(b => b.GridDistanceToTarget));

                    if (pipeTally.UseMaxCuts && pipeTally.Graphics.SymbolConfig.IsVisible)
                    {
                        // The band also needs a section on the negative side. The next statement
                        // picks the largest negative distance, which is -1 m in the example above.
                        if (pipeTally.Sections.Any(m => m.GridDistanceToTarget < Length.Empty))
                        {
                            PipeTallySection cutBeforeSection = pipeTally.Sections.FirstOrDefault(s => s.GridDistanceToTarget == pipeTally.Sections.Where(t => t.GridDistanceToTarget < Length.Empty).Max(b => b.GridDistanceToTarget));
                    
                            MapLineEntity line = new MapLineEntity(EntityLayer.Map);
                            line.Stroke = Brushes.Red;
                            line.Opacity = 0.5;
                            line.Thickness = 12;

                            // The band starts MaxCutAfterWeld past the positive-side section's
                            // station and ends MaxCutBeforeWeld before the negative-side section's
                            // station. For example, stations 100 m and 110 m with cuts of 2 m and
                            // 3 m give a band from 102 m to 107 m.
                            line.MapStart = Projection.ProjectToMap(pipeTally.GetPosition(cutAfterSection.StationOnLine + pipeTally.MaxCutAfterWeld));

                            line.MapEnd = Projection.ProjectToMap(pipeTally.GetPosition(cutBeforeSection.StationOnLine - pipeTally.MaxCutBeforeWeld));

                            EntityLayer.AddVisual(line);
                        }
                    }

                    PipeTallySection referenceSection = pipeTally.ReferenceSection;

                    // The text reports the reference section's grid distance in metres and US
                    // survey feet. It stays empty when there is no reference section.
                    if (referenceSection != null)
                    {
                         distanceText = $"{referenceSection.StalkWeldId} is {referenceSection.GridDistanceToTarget.ToUnitType(LengthUnit.Metres).ToString()} ({referenceSection.GridDistanceToTarget.ToUnitType(LengthUnit.UsSurveyFoot).ToString()}) (GRID) from target at {Station.Format(pipeTally.TargetStationGrid, decimalPlaces: -1)}";
                    }
                }

                // The target marker depends only on symbol visibility, so it can appear with an
                // empty label.
                if (pipeTally.Graphics.SymbolConfig.IsVisible)
                {                
                    Point pipeTallyEntityPoint = ElleVo.Maps.Projection.ProjectToMap(pipeTally.GetPosition(pipeTally.TargetStationGrid));

                    MapLabeledSymbolEntity entity = new MapLabeledSymbolEntity(EntityLayer.Map);
                    entity.SymbolType = EntitySymbolType.SymbolA;
                    entity.SymbolSize = 18;
                    entity.Thickness = 5;
                    entity.Foreground = Brushes.LightGreen;
                    entity.Stroke = Brushes.LightGreen;
                    entity.Label = distanceText;
                    entity.Origin = pipeTallyEntityPoint;

                    EntityLayer.AddVisual(entity);
                }

                // The layer is rendered once, after all entities have been added.
                EntityLayer.Render();
            }
            catch (Exception ex)
            {
                // Exceptions are traced and not rethrown. The layer then keeps whatever was added
                // before the failure, and the Render above is skipped.
                Trace.WriteLine("Error in pipe tallies map" + ex.Message);
            }
        }

        public override void Dispose()
        {
            // Going through the setter detaches both event handlers from the tally.
            PipeTally = null;
            base.Dispose();
        }
    }
}
