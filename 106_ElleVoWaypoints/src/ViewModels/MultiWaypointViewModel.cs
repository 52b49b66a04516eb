/*
 * Lets one screen edit several waypoints at once by wrapping each in its own WaypointViewModel and
 * fanning every edit out to all of them. Each shared property reads through a private *Varies
 * check. When the children disagree, the getter returns null (Length.Invalid for Depth) so the
 * view can show a mixed value; otherwise it returns the first child's value. Setters skip null,
 * write the value into every child and then raise the property change. Change detection, saving
 * and reverting are passed on to the children that report changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Waypoints.LocalizedResources;
using ElleVo.Geodetics;
using System.Windows.Media;
using ElleVo.Maps3D.Models;

namespace ElleVo.Waypoints.ViewModels
{
    public class MultiWaypointViewModel : SaveableScreen, IWaypointViewModel
    {
        /// <summary>
        /// Supplies the list that AvailableCategories appends after the current category; it is the
        /// same service object the constructor receives.
        /// </summary>
        private ICategoryProvider categoryProvider;
        private RelayCommand findDepthCommand;


        /// <summary>
        /// Builds one child view model per waypoint, in the order the sequence yields them, and
        /// passes the same service to each. A null sequence is rejected before any state is set.
        /// </summary>
        public MultiWaypointViewModel(IEnumerable<Waypoint> waypoints, IWaypointService categoryProvider)
            : base(DialogButtons.None)
        {
            if (waypoints == null)
                throw new ArgumentNullException();

            this.categoryProvider = categoryProvider;
            // Keeps the sequence reference as passed; it is enumerated once below and again each
            // time Waypoint is read.
            this.Waypoints = waypoints;

            // Create waypoint viewmodels for each waypoint.
            WaypointVMs = new List<WaypointViewModel>();

            foreach (var waypoint in waypoints)
            {
                WaypointVMs.Add(new WaypointViewModel(waypoint, categoryProvider));
            }

        }
        /// <summary>
        /// True when at least two children hold different colors. For example, Red, Red, Blue gives
        /// two distinct values, so Color reads null; a single waypoint, or identical colors, gives
        /// one distinct value and false. The other *Varies properties apply the same rule to their
        /// own member.
        /// </summary>
        private bool ColorVaries
        {
            get { return WaypointVMs.Select(s => s.Color).Distinct().Count() > 1; }
        }

        private bool TextColorVaries
        {
            get { return WaypointVMs.Select(s => s.TextColor).Distinct().Count() > 1; }
        }

        private bool SymbolVaries
        {
            get { return WaypointVMs.Select(s => s.Symbol).Distinct().Count() > 1; }
        }

        private bool SizeVaries
        {
            get { return WaypointVMs.Select(s => s.Size).Distinct().Count() > 1; }
        }
        private bool TextSizeVaries
        {
            get { return WaypointVMs.Select(s => s.TextSize).Distinct().Count() > 1; }
        }
        private bool MinScaleVaries
        {
            get { return WaypointVMs.Select(s => s.MinimumScale).Distinct().Count() > 1; }
        }
        private bool MaxScaleVaries
        {
            get { return WaypointVMs.Select(s => s.MaximumScale).Distinct().Count() > 1; }
        }
        private bool MinTextScaleVaries
        {
            get { return WaypointVMs.Select(s => s.TextMinimumScale).Distinct().Count() > 1; }
        }
        private bool MaxTextScaleVaries
        {
            get { return WaypointVMs.Select(s => s.TextMaximumScale).Distinct().Count() > 1; }
        }
        /// <summary>
        /// Compares Elevation, which Depth shows inverted, so mixed elevations make Depth read
        /// Length.Invalid.
        /// </summary>
        private bool ElevationVaries
        {
            get { return WaypointVMs.Select(s => s.Elevation).Distinct().Count() > 1; }
        }

        private bool ActiveVaries
        {
            get { return WaypointVMs.Select(s => s.IsWaypointActive).Distinct().Count() > 1; }
        }

        private bool CategoryVaries
        {
            get { return WaypointVMs.Select(s => s.Category).Distinct().Count() > 1; }
        }
        /// <summary>
        /// Only supervisors may edit; the getter recomputes on each read instead of caching.
        /// </summary>
        public bool IsEnabled { get { return Security.IsSupervisor; } } 

        /// <summary>
        /// A null from the getter means the selected waypoints have mixed colors. Assigning null
        /// leaves every child's color untouched but still raises the notification, so a bound
        /// control rereads the value.
        /// </summary>
        public Color? Color
        {
            get
            {
                if (ColorVaries)
                    return null;

                return WaypointVMs.FirstOrDefault().Color;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.Color = value.Value;
                }
                NotifyOfPropertyChange("Color");
            }
        }

        public IEnumerable<double> AvailableSizes { get { return SymbolConfig.AvailableSizes; } }


        public IEnumerable<Tuple<EntitySymbolType, string>> AvailableSymbols { get { return GeometrySymbol.AvailableSymbols; } }

        /// <summary>
        /// Follows the same mixed-value rule as Color: null means the sizes differ and assigning
        /// null changes nothing.
        /// </summary>
        public double? Size
        {
            get
            {
                if (SizeVaries)
                    return null;

                return WaypointVMs.First().Size;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.Size = value.Value;
                }
                NotifyOfPropertyChange("Size");
            }
        }
        

        public EntitySymbolType? Symbol
        {
            get
            {
                if (SymbolVaries)
                    return null;

                return WaypointVMs.First().Symbol;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.Symbol= value.Value;
                }
                NotifyOfPropertyChange("Symbol");
            }
        }
        public Color? TextColor
        {
            get
            {
                if (TextColorVaries)
                    return null;

                return WaypointVMs.FirstOrDefault().TextColor;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.TextColor = value.Value;
                }
                NotifyOfPropertyChange("TextColor");
            }
        }
        public double? TextSize
        {
            get
            {
                if (TextSizeVaries)
                    return null;

                return WaypointVMs.First().TextSize;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.TextSize = value.Value;
                }
                NotifyOfPropertyChange("TextSize");
            }
        }
        public double? MinimumScale
        {
            get
            {
                if (MinScaleVaries)
                    return null;

                return WaypointVMs.First().MinimumScale;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.MinimumScale = value.Value;
                }
                NotifyOfPropertyChange("MinimumScale");
            }
        }
        public double? MaximumScale
        {
            get
            {
                if (MaxScaleVaries)
                    return null;

                return WaypointVMs.First().MaximumScale;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.MaximumScale = value.Value;
                }
                NotifyOfPropertyChange("MaximumScale");
            }
        }
        public double? TextMinimumScale
        {
            get
            {
                if (MinTextScaleVaries)
                    return null;

                return WaypointVMs.First().TextMinimumScale;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.TextMinimumScale = value.Value;
                }
                NotifyOfPropertyChange("TextMinimumScale");
            }
        }
        public double? TextMaximumScale
        {
            get
            {
                if (MaxTextScaleVaries)
                    return null;

                return WaypointVMs.First().TextMaximumScale;
            }
            set
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                        waypointVM.TextMaximumScale = value.Value;
                }
                NotifyOfPropertyChange("TextMaximumScale");
            }
        }

        /// <summary>
        /// Depth is the inverse of the shared elevation. Length.Invalid plays the role that null
        /// plays in the other properties. The setter skips invalid lengths and writes the inverse
        /// back as each child's Elevation.
        /// </summary>
        public Length Depth
        {
            get 
            {
                if (ElevationVaries)
                    return Length.Invalid;

                return WaypointVMs.FirstOrDefault().Elevation.Inverse();
            }
            set 
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value.IsValid)
                        waypointVM.Elevation = value.Inverse();
                }

                NotifyOfPropertyChange("Depth");
            }
        }

        /// <summary>
        /// Null means some waypoints are active and others are not.
        /// </summary>
        public bool? IsWaypointActive
        {
            get
            {
                if (ActiveVaries)
                    return null;

                return WaypointVMs.FirstOrDefault().IsWaypointActive;   
            }
            set 
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                    {
                        waypointVM.IsWaypointActive = value.Value;
                    }
                }
                NotifyOfPropertyChange("IsWaypointActive");
            }
        }

        /// <summary>
        /// Lazily yields the first waypoint's current category, if it has one, and then every
        /// provider category. This keeps the current value selectable even when the provider does
        /// not list it, and it appears twice when the provider does. The sequence is rebuilt on
        /// each enumeration.
        /// </summary>
        public IEnumerable<string> AvailableCategories
        {
            get
            {
                if (!string.IsNullOrEmpty(WaypointVMs.First().Category))
                    yield return WaypointVMs.First().Category;

                foreach(var category in categoryProvider.Categories)
                    yield return category;
            }
        }

        /// <summary>
        /// Writes through SetCategory on each child rather than through a property setter; null,
        /// the mixed-value reading, changes nothing.
        /// </summary>
        public string Category
        {
            get 
            {
                if (CategoryVaries)
                    return null;

                return WaypointVMs.First().Category;
            }
            set 
            {
                foreach (WaypointViewModel waypointVM in WaypointVMs)
                {
                    if (value != null)
                    {
                        waypointVM.SetCategory(value); 
                    }
                }
                NotifyOfPropertyChange("Category");
            }
        }

        /// <summary>
        /// Holds the waypoints as passed in; WaypointVMs holds the wrappers built from the same
        /// enumeration.
        /// </summary>
        public IEnumerable<Waypoint> Waypoints { get; private set; }
        public List<WaypointViewModel> WaypointVMs { get; set; } 

        /// <summary>
        /// The first of the edited waypoints, or null when the sequence is empty.
        /// </summary>
        public Waypoint Waypoint
        {
            get { return Waypoints.FirstOrDefault(); }
        }

        /// <summary>
        /// Created on first read and reused, so every binding shares one command instance.
        /// CanFindDepth always allows execution.
        /// </summary>
        public ICommand FindDepthCommand
        {
            get
            {
                if (findDepthCommand == null)
                {
                    findDepthCommand = new RelayCommand(param => FindDepth(), param => CanFindDepth());
                }

                return findDepthCommand;
            }
        }

        /// <summary>
        /// Asks every child in turn to query its own elevation.
        /// </summary>
        private void FindDepth()
        {
            foreach (var waypoint in WaypointVMs)
            {
                waypoint.QueryElevation();
            }
        }

        public bool CanFindDepth()
        {
            return true;
        }

        /// <summary>
        /// Returns true as soon as one child reports changes; an empty list gives false.
        /// </summary>
        public override bool HasChanges()
        {
            foreach (var waypoint in WaypointVMs)
            {
                if (waypoint.HasChanges())
                    return true;
            }
 
            return false;
        }
        /// <summary>
        /// Saves only the children that report changes and leaves the rest untouched.
        /// </summary>
        public override void SaveChanges()
        {
            foreach (var waypoint in WaypointVMs)
            {
                if (waypoint.HasChanges())
                    waypoint.SaveChanges();
            }
        }

        /// <summary>
        /// Reverts only the children that report changes. The shared getters then show the reverted
        /// values, because they always read from the children and never cache.
        /// </summary>
        public override void RevertChanges() 
        {
            foreach (var waypoint in WaypointVMs)
            {
                if (waypoint.HasChanges())
                    waypoint.RevertChanges();
            }
        }

    }


}
