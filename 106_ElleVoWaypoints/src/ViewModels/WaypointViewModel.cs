/*
 * Backs an OK/Cancel dialog that edits one Waypoint through staged values. Assigning Waypoint
 * copies its scalar fields into view-model fields and builds child view models for rings, text and
 * symbol graphics, 2D object graphics and the 3D object. The symbol and text properties read and
 * write through the text graphics child. HasChanges compares the staged values and the children
 * against the waypoint, SaveChanges writes back only the differences and flags the waypoint for
 * network sync, and RevertChanges reloads everything from the waypoint. The class can also query
 * elevation from an IDtmService and copy the position to other IAcceptPosition handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Visualizations.ViewModels;
using ElleVo.Waypoints.LocalizedResources;

namespace ElleVo.Waypoints.ViewModels
{
    public class WaypointViewModel : SaveableScreen, IWaypointViewModel
    {
        private const int MaxRings = 10;
        /// <summary>
        /// Supplies the category list for AvailableCategories.
        /// </summary>
        private readonly IWaypointService categoryProvider;
        private Waypoint waypoint;
        private string name;
        private string description;
        private string category;
        private Geographic2D geographic2D;
        private Length elevation;

        private bool isWaypointActive;
        private Color ringsColor;

        private RelayCommand findDepthCommand;
        /// <summary>
        /// Set while QueryElevation runs; FindDepthCommand's can-execute check reads it.
        /// </summary>
        private bool elevationQueryInProgress = false;

        public WaypointViewModel(Waypoint waypoint, IWaypointService categoryProvider) 
            : base(DialogButtons.OkCancel)
        {
            DisplayName = Strings.Waypoint;
            this.categoryProvider = categoryProvider;
            // Goes through the Waypoint setter so all staged fields and child view models are
            // filled before any bound property is read; the symbol and text properties would
            // otherwise dereference a null TextGraphicsVM.
            this.Waypoint = waypoint;
            IsDepthQueryActive = false;
        }

        public bool CanEdit => Security.IsUser;

        public Waypoint Waypoint
        {
            get { return waypoint; }
            // Assigning copies values instead of binding to the waypoint, so edits stay in this
            // view model until SaveChanges. Every assignment also replaces all four child view
            // models, which discards their pending edits.
            protected set
            {
                waypoint = value;
                Name = waypoint.Name;
                Description = waypoint.Description;
                Geographic2D = waypoint.Geographic2D;
                Elevation = waypoint.Elevation;
                IsWaypointActive = waypoint.Active;
                Category = waypoint.Category;

                ConfigureRingsViewModel = new ConfigureRingsViewModel(waypoint.Rings);
                TextGraphicsVM = new WaypointTextGraphicsViewModel(waypoint.Graphics);
                ObjectGraphics2DVM = new ObjectGraphics2DViewModel(waypoint.ObjectGraphics2D, false);
                Visual3DObjectVM = new Configure3DObjectViewModel(waypoint.Visual3DObject);
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (value != description)
                {
                    description = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public string Category
        {
            get { return category; }
            set
            {

                // AvailableCategories is announced again because its first entry depends on the
                // current category.
                if (category != value)
                {
                    category = value;
                    NotifyOfPropertyChange(nameof(AvailableCategories));
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Assigns the field only, so neither Category nor AvailableCategories raises a change
        /// notification.
        /// </summary>
        public void SetCategory(string category)
        {
            this.category = category;
        }

        public IEnumerable<string> AvailableCategories
        {
            get
            {
                // A category that is missing from the provider's list is yielded first so it can
                // still be shown. Example: the provider lists A and B; category X yields X, A, B,
                // while category A or an empty category yields A, B.
                if (!String.IsNullOrEmpty(category) && !categoryProvider.Categories.Contains(category))
                {
                    yield return category;
                }
                foreach (var c in categoryProvider.Categories)
                {
                    yield return c;
                }
            }
        }

        public Geographic2D Geographic2D
        {
            get { return geographic2D; }
            set
            {
                geographic2D = value;
                NotifyOfPropertyChange();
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
                    NotifyOfPropertyChange();
                    // Depth is derived from elevation, so its binding is told to refresh as well.
                    NotifyOfPropertyChange(nameof(Depth));
                }
            }
        }

        /// <summary>
        /// Depth has no field of its own: it is Elevation passed through Inverse. Setting it stores
        /// the inverse back through the Elevation setter, which raises both notifications.
        /// </summary>
        public Length Depth
        {
            get { return elevation.Inverse(); }
            set
            {
                Elevation = value.Inverse();
            }
        }

        /// <summary>
        /// True if a query for elevation is in progress.
        /// </summary>
        public bool IsDepthQueryActive { get; set; }

        /// <summary>
        /// True if a depth query can be started.
        /// </summary>
        public bool CanDepthBeQueried => !IsDepthQueryActive;

        public bool IsWaypointActive
        {
            get { return isWaypointActive; }
            set
            {
                isWaypointActive = value;
                NotifyOfPropertyChange();
            }
        }

        public Color Color
        {
            get { return TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Color; }
            set
            {
                // Color and Fill are set together whenever either one differs from the new value.
                // Example: Color is red, Fill is white and red is assigned; Fill differs, so both
                // become red and the change is raised.
                if ((value != TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Color)
                || (value != TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Fill))
                {
                    TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Color = value;
                    TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Fill = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Like the other symbol and text properties, Size forwards to the text graphics child view
        /// model, so its edits are saved by TextGraphicsVM.SaveChanges and not by this class's own
        /// comparisons.
        /// </summary>
        public double Size
        {
            get { return TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Size; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Size)
                {
                    TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Size = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public double MinimumScale
        {
            get { return TextGraphicsVM.SymbolViewModel.MinimumScale; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.MinimumScale)
                {
                    TextGraphicsVM.SymbolViewModel.MinimumScale = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public double MaximumScale
        {
            get { return TextGraphicsVM.SymbolViewModel.MaximumScale; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.MaximumScale)
                {
                    TextGraphicsVM.SymbolViewModel.MaximumScale = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public EntitySymbolType Symbol
        {
            get { return TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Symbol; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Symbol)
                {
                    TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Symbol = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public Color TextColor
        {
            get { return TextGraphicsVM.SymbolViewModel.TextConfigViewModel.Color; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.TextConfigViewModel.Color)
                {
                    TextGraphicsVM.SymbolViewModel.TextConfigViewModel.Color = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public double TextSize
        {
            get { return TextGraphicsVM.SymbolViewModel.TextConfigViewModel.Size; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.TextConfigViewModel.Size)
                {
                    TextGraphicsVM.SymbolViewModel.TextConfigViewModel.Size = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public double TextMinimumScale
        {
            get { return TextGraphicsVM.SymbolViewModel.TextConfigViewModel.MinimumScale; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.TextConfigViewModel.MinimumScale)
                {
                    TextGraphicsVM.SymbolViewModel.TextConfigViewModel.MinimumScale = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public double TextMaximumScale
        {
            get { return TextGraphicsVM.SymbolViewModel.TextConfigViewModel.MaximumScale; }
            set
            {
                if (value != TextGraphicsVM.SymbolViewModel.TextConfigViewModel.MaximumScale)
                {
                    TextGraphicsVM.SymbolViewModel.TextConfigViewModel.MaximumScale = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        public Color RingsColor
        {
            get { return ringsColor; }
            set
            {
                if (value != ringsColor)
                {
                    ringsColor = value;
                    NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// The getter maps the symbol Color to its named entry. The setter writes only Color,
        /// leaving Fill as it was, and it raises NamedColor but not Color.
        /// </summary>
        public NamedColor NamedColor
        {
            get { return NamedColor.GetNamedColor(TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Color); }
            set
            {
                TextGraphicsVM.SymbolViewModel.SymbolConfigViewModel.Color = value.Color;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Setting goes through RingsColor, so RingsColor's notification is raised as well as this
        /// one.
        /// </summary>
        public NamedColor RingsNamedColor
        {
            get { return NamedColor.GetNamedColor(ringsColor); }
            set
            {
                RingsColor = value.Color;
                NotifyOfPropertyChange();
            }
        }

        public static NamedColor[] AllColors => NamedColor.All;

        public ConfigureRingsViewModel ConfigureRingsViewModel { get; set; }

        public WaypointTextGraphicsViewModel TextGraphicsVM { get; private set; }

        public ObjectGraphics2DViewModel ObjectGraphics2DVM { get; private set; }
        public Configure3DObjectViewModel Visual3DObjectVM { get; private set; }

        /// <summary>
        /// Writes back each staged value that differs and records whether anything changed, so the
        /// modified time and the sync flag are touched only in that case.
        /// </summary>
        public override void SaveChanges()
        {
            var changed = false;

            // Active is handled first so that a refused deactivation returns before any other
            // field is written.
            if (waypoint.Active != IsWaypointActive)
            {
                if(!IsWaypointActive)
                {
                    try
                    {
                        // NotifyAttemptingRemoval signals a refusal by throwing; its message is
                        // shown and the whole save is abandoned, leaving the waypoint unchanged.
                        waypoint.NotifyAttemptingRemoval();
                    }
                    catch(Exception requestException) 
                    {
                        MessageBox.Show(requestException.Message + " \nCannot set to Inactive.", "Removal Check",
                                MessageBoxButton.OK, MessageBoxImage.Warning);

                        return;
                    }
                }

                waypoint.Active = IsWaypointActive;
                changed = true;
            }

            if (waypoint.Name != Name)
            {
                waypoint.Name = Name;
                changed = true;
            }

            if (waypoint.Description != Description)
            {
                waypoint.Description = Description;
                changed = true;
            }

            if (waypoint.Category != Category)
            {
                waypoint.Category = Category;
                changed = true;
            }

            if (waypoint.Geographic2D != Geographic2D)
            {
                waypoint.Geographic2D = Geographic2D;
                changed = true;
            }

            if (waypoint.Elevation != Elevation)
            {
                waypoint.Elevation = Elevation;
                changed = true;
            }

            // Child view models save directly into the waypoint objects they were built from; a
            // text graphics change also refreshes the waypoint's NamedColor view when the waypoint
            // has one.
            if (TextGraphicsVM.HasChanges())
            {
                TextGraphicsVM.SaveChanges();
                changed = true;
                if (waypoint.NamedColor != null)
                    waypoint.NamedColor.UpdateView();
            }

            if(ConfigureRingsViewModel.HasChanges())
            {
                ConfigureRingsViewModel.SaveChanges();
                changed = true;
            }

            if (ObjectGraphics2DVM.HasChanges())
            {
                ObjectGraphics2DVM.SaveChanges();
                changed = true;
            }

            if (Visual3DObjectVM.HasChanges())
            {
                Visual3DObjectVM.SaveChanges();
                changed = true;
            }

            if (changed)
            {
                // The UTC timestamp is set only when at least one value was written.
                waypoint.DateModified = DateTimeOffset.UtcNow;
            }

            // only mark network services as update if its not a 'temporary'
            if(changed && (waypoint.Id != Guid.Empty))
            {
                // WaypointSyncService checks IsUpdated before it requests a sync for a changed
                // waypoint; a waypoint with an empty id never gets this flag.
                waypoint.IsUpdated = true;
                waypoint.NotifyConfigChanged();
            }

            // Refresh runs even when nothing changed.
            waypoint.Refresh();
        }

        /// <summary>
        /// Checks the same fields as SaveChanges, in a different order, plus each child's
        /// HasChanges; a single difference is enough to return true.
        /// </summary>
        public override bool HasChanges()
        {
            return waypoint.Name != Name
                || waypoint.Description != Description
                || waypoint.Geographic2D != Geographic2D
                || waypoint.Elevation != Elevation
                || waypoint.Category != Category
                || ConfigureRingsViewModel.HasChanges()
                || waypoint.Active != IsWaypointActive
                || ObjectGraphics2DVM.HasChanges()
                || Visual3DObjectVM.HasChanges()
                || TextGraphicsVM.HasChanges();
        }

        public override void RevertChanges()
        {
            // Running the setter again with the same waypoint reloads the staged values and
            // rebuilds the child view models, which drops their edits. The empty property name
            // then tells bindings that every property may have changed, which covers the forwarded
            // symbol and text properties whose setters were bypassed.
            Waypoint = waypoint;
            NotifyOfPropertyChange(string.Empty);
        }

        public ICommand FindDepthCommand
        {
            get
            {
                if (findDepthCommand == null)
                {
                    // Created once, on first access; it cannot execute while
                    // elevationQueryInProgress is set.
                    findDepthCommand = new RelayCommand((param) => QueryElevation(), (param) => !elevationQueryInProgress);
                }
                return findDepthCommand;
            }
        }

        /// <summary>
        /// Runs synchronously: it sets the busy flag, resolves IDtmService from the container, and
        /// replaces Elevation with the queried value, or with Length.Empty when the result is
        /// invalid. The finally block clears the flag on every path, including the early return
        /// when no service is registered and a traced exception.
        /// </summary>
        public void QueryElevation()
        {
            try
            {
                elevationQueryInProgress = true;

                var dtmService = IoC.Get<IDtmService>();
                if (dtmService is null)
                    return;


                var query = new DtmQueryElevationBestSource(dtmService);
                // Queries at the staged position rather than the waypoint's saved one, so a
                // position that has been edited but not yet saved is used.
                var elevation = query.QueryElevation(geographic2D);
                Elevation = elevation.IsValid ? elevation : Length.Empty;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.GetBaseException().Message);
            }
            finally
            {
                elevationQueryInProgress = false;
            }

        }

        /// <summary>
        /// Builds a new list on each read from all registered IAcceptPosition handlers, leaving out
        /// the waypoint handler itself and any handler that needs several points. Each menu item
        /// passes its handler as the command parameter.
        /// </summary>
        public IEnumerable<WPFMenuItem> MenuOptions
        {
            get
            {
                var result = new List<WPFMenuItem>();

                var handlers = IoC.GetAll<IAcceptPosition>();
                if (handlers.Any())
                {
                    foreach (var handler in handlers)
                    {
                        // exclude waypoints as a handler to copy position
                        if ((handler as WaypointFromPosition) != null)
                            continue;

                        if (handler.RequireMultiplePoints)
                            continue;

                        result.Add(new WPFMenuItem(handler.Name)
                            { ToolTip = handler.Description, Command = CopyPositionToCommand, CommandParameter = handler });
                    }
                }
                return result;
            }
        }

        public ICommand CopyPositionToCommand
        {

            get
            {
                // Created once, on first access; its can-execute check repeats the menu's
                // single-point rule.
                return copyPositionToCommand 
                    ?? (copyPositionToCommand = new AsyncDelegateCommand<IAcceptPosition>(param => this.CopyPositionTo(param), param => this.CanCopyPosition(param)));
            }
        }

        private AsyncDelegateCommand<IAcceptPosition> copyPositionToCommand;

        /// <summary>
        /// Refuses a null handler and any handler that needs several points.
        /// </summary>
        private bool CanCopyPosition(IAcceptPosition handler)
        {
            if (handler is null)
                return false;

            if (handler.RequireMultiplePoints) // single point only
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the saved waypoint name, an empty second text, and the staged category, position
        /// and elevation. A null handler does nothing, and exceptions from the handler are shown in
        /// a message box instead of being propagated.
        /// </summary>
        private async Task CopyPositionTo(IAcceptPosition handler)
        {
            if (handler != null)
            {
                try
                {
                    using (new CancellationTokenSource())
                    {
                        try
                        {
                            await handler.AcceptPosition(waypoint.Name, string.Empty,
                                    Category, Geographic2D, Elevation, true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error");
                        }
                    }
                } catch(Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error");
                }
            }
        }
    }
}
