/*
 * Shows one sound velocity profile as a single green labeled symbol on a map entity layer. The
 * constructor subscribes to the profile's Changed event through the Svp property, builds the
 * symbol at the projected profile position and renders the layer. On each change, the symbol is
 * moved and relabeled, and rendering is queued to the UI dispatcher. Dispose clears the layer and
 * detaches from the profile.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Extensions;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Acoustics.ViewModels
{
	public class SoundVelocityProfileEntityLayerViewModel : MapEntityLayerViewModel
    {
        MapLabeledSymbolEntity entity;
        SoundVelocityProfile svp;

        internal const string SerializationName = "DataSet";

        public SoundVelocityProfileEntityLayerViewModel(MapEntityLayer mapLayer, SoundVelocityProfile profile, XElement dataSetXElement = null) : base(mapLayer)
        {
            Svp = profile;
            // Svp is assigned before the symbol is built because GetLabel reads the svp field.
            entity = new MapLabeledSymbolEntity(mapLayer.Map)
            {
                Origin = Projection.ProjectToMap(profile.Geographic2D),
                Label = GetLabel(),
                MinimumScale = .01,
                LabelMinimumScale = .01,
                SymbolType = EntitySymbolType.SolidRingCrossBox,
                Stroke = Brushes.Green,
                Foreground = Brushes.Green,
                UniqueName = profile
            };
            AddMapEntity(entity);
            RenderLayer();
        }

        string GetLabel()
        {
           return svp.Name + " - " + svp.Time.ToUserString() + " Depth: " +
                  GetDepthRange() + " Avg: " + AverageSVP();
        }

        string GetDepthRange()
        {
            // With no samples, the range reads " [--]". Otherwise it is the minimum and maximum
            // sample depth, as elevation strings inside brackets.
            if (svp.Any())
            {
                Length minDepth = svp.Min(s => s.Depth);
                Length maxDepth = svp.Max(s => s.Depth);
                return "[" + (minDepth.ToElevationString() + " - " + maxDepth.ToElevationString()) +
                             "]";
            }

            return " [--]";
        }

        string AverageSVP()
        {
            // Averages only samples flagged IsUsed, in metres per second. For example, used
            // velocities of 1500 and 1510 give 1505. With no used samples, it shows "--".
            if (svp.Any(s => s.IsUsed))
            {
                Speed speed = Speed.FromMetersPerSecond(svp.Where(s => s.IsUsed).Select(s => s.Velocity).Average(s => s.MetresPerSecond));
                return speed.ToSoundVelocityDisplayString();
            }

            return @"--";
        }

        SoundVelocityProfile Svp
        {
            get => svp;
            set
            {
                // Moves the Changed subscription from the old profile to the new one. Setting
                // null, as Dispose does, only unsubscribes.
                if (ReferenceEquals(svp, value))
                    return;
                if (svp != null)
                {
                    svp.Changed -= OnChanged;
                }
                svp = value;
                if (svp != null)
                {
                    svp.Changed += OnChanged;
                }
            }
        }

        void OnChanged(object sender, EventArgs e)
        {
            if (LayerName != svp.Name)
            {
                LayerName = svp.Name;
            }
            Redraw();
        }

        void Redraw()
        {
            entity.Origin = Projection.ProjectToMap(svp.Geographic2D);
            entity.Label = GetLabel();
            // Position and label are updated on the calling thread, but rendering is handed to the
            // application dispatcher without waiting for it.
            Application.Current.Dispatcher.InvokeWithoutBlocking(()=>
            {
                RenderLayer();
            });
        }

        void ClearAll()
        {
            entityLayer.Clear();
        }

        public override XName XName => SerializationName;

        public override void Dispose()
        {
            ClearAll();
            Svp = null;
            base.Dispose();
        }
    }
}
