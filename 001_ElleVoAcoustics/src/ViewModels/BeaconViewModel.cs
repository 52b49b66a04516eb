/*
 * Base editor for one beacon. It copies the beacon's name, description, position, elevation and
 * graphic settings into its own fields, which the UI edits. Edits reach the beacon only in
 * SaveChanges, which writes every field back and calls NotifyChanged. RevertChanges reloads from
 * the beacon, and HasChanges compares each field with it. Subclasses provide InitializeData for
 * their own fields.
 */
using Caliburn.Micro;

using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using System;
using System.Windows;

namespace ElleVo.Acoustics.ViewModels
{
    public abstract class BeaconViewModel : SaveableScreen
    {
        private Beacon beacon;
        bool isReadOnly;
        string name;
        protected string description;
        Geographic2D geographic2D;
        Length elevation;
        GraphicConfig graphicConfig;

        /// <summary>
        /// Called from the Beacon setter, and so from this base constructor before any subclass
        /// constructor body has run. Subclass fields set in their constructors are not yet assigned
        /// when it runs.
        /// </summary>
        public abstract void InitializeData();

        protected BeaconViewModel(Beacon beacon, DialogButtons buttons = DialogButtons.None)
            : base(buttons)
        {
            Beacon = beacon;
        }

        public Beacon Beacon
        {
            get { return beacon; }
            // Loads every edited field from the beacon. A null beacon throws here. The graphic
            // settings are held as a new GraphicConfig built from the beacon's, so edits go to
            // that instance and not straight to the beacon.
            private set
            {
                beacon = value;
                name = beacon.Name;
                description = beacon.Description;
                geographic2D = beacon.Geographic2D;
                elevation = beacon.Elevation;
                graphicConfig = new GraphicConfig(beacon.GraphicConfig);
                InitializeData();
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                if (isReadOnly != value)
                {
                    isReadOnly = value;
                    NotifyOfPropertyChange(() => IsReadOnly);
                }
            }
        }

        public bool IsEnabled
        {
            // Depends only on the supervisor check and is separate from IsReadOnly.
            get { return Security.IsSupervisor; }
        }

        public Guid Id
        {
            get { return beacon.Id; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }
        public virtual string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    NotifyOfPropertyChange(() => Description);
                }
            }
        }
        public Geographic2D Geographic2D
        {
            get { return geographic2D; }
            set
            {
                if (geographic2D != value)
                {
                    geographic2D = value;
                    NotifyOfPropertyChange(() => Geographic2D);
                }
            }
        }
        public Length Elevation
        {
            get { return elevation; }
            set
            {
                if (value != elevation)
                {
                    elevation = value;
                    // Depth is derived from elevation, so a change raises both notifications.
                    NotifyOfPropertyChange(() => Elevation);
                    NotifyOfPropertyChange(() => Depth);
                }
            }
        }

        /// <summary>
        /// Depth is Elevation's Inverse; setting it goes through the Elevation setter, so both
        /// notifications fire.
        /// </summary>
        public Length Depth
        {
            get { return elevation.Inverse(); }
            set { Elevation = value.Inverse(); }
        }

        public SymbolGraphicConfigViewModel SymbolGraphicConfig
        {
            // Each read returns a new wrapper around the same symbol settings of this view model's
            // graphic config.
            get { return new SymbolGraphicConfigViewModel(graphicConfig.SymbolConfig); }
        }

        public TextGraphicConfigViewModel TextGraphicConfig
        {
            get { return new TextGraphicConfigViewModel(graphicConfig.TextConfig); }
        }

        public override void SaveChanges()
        {
            // Position and elevation are written back along with the other edited fields.
            beacon.Name = name;
            beacon.GeoLocation = new Geographic3DLocation
            {
                Latitude = geographic2D.Lat.DecimalDegrees,
                Longitude = geographic2D.Lon.DecimalDegrees,
                Elevation = elevation.Metres
            };
            beacon.Description = description;
            beacon.GraphicConfig = new GraphicConfig(graphicConfig);

            beacon.NotifyChanged();
        }

        public override void RevertChanges()
        {
            // Reassigning the same beacon reloads every field and runs InitializeData again. The
            // empty property name then marks all properties as changed.
            Beacon = beacon;
            NotifyOfPropertyChange(string.Empty);
        }

        public override bool HasChanges()
        {
            // Compares each edited field with the beacon. The graphic settings are compared by
            // Equals, not by reference.
            return name != beacon.Name || description != beacon.Description
                || geographic2D != beacon.Geographic2D || elevation != beacon.Elevation
                || !beacon.GraphicConfig.Equals(graphicConfig);
        }

        /// <summary>
        /// No-op by default; subclasses may override it together with CanCancel.
        /// </summary>
        public virtual void Cancel()
        {
        }

        public virtual bool CanCancel()
        {
            return false;
        }
    }
}
