/*
 * Two view models expose a GeometryGraphicsConfig's fill, stroke, thickness, dash pattern and text
 * size for binding. The first one edits a private copy that RevertChanges creates. It touches the
 * wrapped config only when SaveChanges is called, so HasChanges, SaveChanges and RevertChanges
 * form an edit-then-commit cycle. The second one writes each change straight into the config it
 * was given. Both offer the SystemDashes patterns as choices, and both make Fill follow Stroke
 * when AreRgbEqual reported the old stroke and fill as matching.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using System.Linq;
using System.Windows.Media;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps.ViewModels
{
    public class GeometryGraphicsConfigViewModel : BindableObject
    {
        /// <summary>
        /// Working copy that the properties below read and write; RevertChanges replaces it
        /// wholesale.
        /// </summary>
        private GeometryGraphicsConfig local;

        // ctor

        public GeometryGraphicsConfigViewModel(GeometryGraphicsConfig geometryGraphicsConfig)
        {
            AvailableDashArrays = new BindableCollection<DoubleCollection>();
            foreach (var item in DoubleCollectionExtensions.SystemDashes)
            {
                AvailableDashArrays.Add(item);
            }

            // The wrapped config must be set before RevertChanges runs, because RevertChanges
            // copies it into local.
            GeometryGraphicsConfig = geometryGraphicsConfig;
            RevertChanges();
        }


        public GeometryGraphicsConfig GeometryGraphicsConfig { get; private set; }

        public Color Fill
        {
            get { return local.Fill; }
            set
            {
                if (value != local.Fill)
                {
                    local.Fill = value;
                    RaisePropertyChanged(nameof(Fill));
                }
            }
        }

        public Color Stroke
        {
            get => local.Stroke;
            set
            {
                if (value == local.Stroke)
                    return;

                // The match is tested before local.Stroke is overwritten; testing afterwards would
                // compare against the new stroke. Example: stroke R255 G0 B0 and fill alpha 128
                // with the same RGB, then a new stroke of R0 G0 B255 gives a Fill of alpha 128, R0
                // G0 B255, because the fill keeps its own alpha and goes through the Fill setter,
                // which raises its notification.
                var sync = GeometryGraphicsConfig.AreRgbEqual(local.Stroke, local.Fill);

                local.Stroke = value;

                if (sync)
                {
                    this.Fill = Color.FromArgb(this.Fill.A, value.R, value.G, value.B);
                }

                RaisePropertyChanged(nameof(Stroke));
            }
        }

        public double Thickness
        {
            get => local.Thickness;
            set
            {
                if (value != local.Thickness)
                {
                    local.Thickness = value;
                    RaisePropertyChanged(nameof(Thickness));
                }
            }
        }

        public IEnumerable<double> AvailableThicknesses => GeometryGraphicsConfig.AvailableThicknesses;

        public double[] DashArray
        {
            get => local.DashArray;
            set
            {
                // The test compares array references, so any new array instance counts as a
                // change. Storing a ToArray copy keeps later edits to the caller's array out of
                // local. DoubleCollection is also notified because it is computed from the same
                // array.
                if (value != local.DashArray)
                {
                    local.DashArray = value.ToArray();
                    RaisePropertyChanged(nameof(DashArray));
                    NotifyOfPropertyChange(nameof(DoubleCollection));
                }
            }
        }


        public BindableCollection<DoubleCollection> AvailableDashArrays { get; set; }

        public DoubleCollection DoubleCollection
        {
            get
            {
                // A new collection is built on every read and frozen, so it cannot be modified;
                // edits made to it would not reach local anyway.
                var retVal = new DoubleCollection(local.DashArray);
                retVal.Freeze();
                return retVal;
            }
            set
            {
                DashArray = value.ToArray();
                NotifyOfPropertyChange(nameof(DoubleCollection));
            }
        }

        public double EmSize
        {
            get => local.EmSize;
            set
            {
                if (value != local.EmSize)
                {
                    local.EmSize = value;
                    RaisePropertyChanged(nameof(EmSize));
                }
            }
        }


        public bool HasChanges()
        {
            return GeometryGraphicsConfig.Equals(local) == false;
        }

        public void SaveChanges()
        {
            // The wrapped reference becomes whatever AssignFrom returns, and local is kept, so
            // further edits continue from the saved values.
            GeometryGraphicsConfig = GeometryGraphicsConfig.AssignFrom(local);
        }

        public void RevertChanges()
        {
            // Discards pending edits by taking a fresh copy of the wrapped config; no property
            // change notifications are raised here.
            local = new GeometryGraphicsConfig(GeometryGraphicsConfig);
        }
    }

    public class GeometryGraphicsConfigExViewModel : BindableObject
    {
        public GeometryGraphicsConfigExViewModel(GeometryGraphicsConfig config)
        {
            Config = config;

            // Both lists are filled once at construction from static sources.
            AvailableDashArrays = new ObservableCollection<DoubleCollection>(DoubleCollectionExtensions.SystemDashes);
            AvailableThicknesses = new ObservableCollection<double>(GeometryGraphicsConfig.AvailableThicknesses);
        }

        public GeometryGraphicsConfig Config { get; }

        public Color Fill
        {
            get => Config.Fill;
            set => Config.Fill = value;
        }

        public Color Stroke
        {
            get => Config.Stroke;
            set
            {
                if (value == Config.Stroke)
                    return;

                // As in the edit-copy view model, the match is checked before the stroke is
                // replaced. Here Fill receives the whole new stroke colour, including its alpha,
                // and a Fill notification follows.
                var sync = GeometryGraphicsConfig.AreRgbEqual(Config.Stroke, Config.Fill);

                Config.Stroke = value;

                if (sync)
                {
                    Fill = value;
                    NotifyOfPropertyChange(nameof(Fill));
                }
            }
        }

        public double Thickness
        {
            get => Config.Thickness;
            set => Config.Thickness = value;
        }

        public ObservableCollection<double> AvailableThicknesses { get; }

        public double[] DashArray
        {
            get => Config.DashArray;
            set
            {
                if (value == Config.DashArray)
                    return;

                Config.DashArray = value.ToArray();
                NotifyOfPropertyChange(nameof(DoubleCollection));
            }
        }

        public ObservableCollection<DoubleCollection> AvailableDashArrays { get; set; }
        public DoubleCollection DoubleCollection
        {
            // Returns the AvailableDashArrays entry whose values equal the stored dash array, so
            // the result is one of the list's own objects. If nothing matches, it returns the
            // first entry, or null when the list is empty.
            get => AvailableDashArrays.FirstOrDefault(s => s.SequenceEqual(Config.DashArray)) ?? AvailableDashArrays.FirstOrDefault();
            set
            {
                DashArray = value.ToArray();
                NotifyOfPropertyChange(nameof(DoubleCollection));
            }
        }

        public double EmSize
        {
            get => Config.EmSize;
            set => Config.EmSize = value;
        }
    }
}
