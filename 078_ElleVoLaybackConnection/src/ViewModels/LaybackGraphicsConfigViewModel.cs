/*
 * Provides an OK/Cancel editing screen for the layback graphics settings, split into ten child
 * editors: four symbols, three polylines and three guidance graphics, each wrapping the matching
 * part of one LaybackGraphicsConfig. The screen reports changes if any child has changes, and
 * reverts by reverting every child. Saving goes child by child and saves only the children that
 * changed. A saved guidance child also makes the matching guidance on the owning Layback raise its
 * config-changed notification. The graphics config itself is notified at the end of every save.
 */
using ElleVo.Framework;
using ElleVo.Guidance.ViewModels;
using ElleVo.LaybackConnection.Models;
using ElleVo.Maps.ViewModels;

namespace ElleVo.LaybackConnection.ViewModels
{
    class LaybackGraphicsConfigViewModel : SaveableScreen
    {
        /// <summary>
        /// Each child editor receives its own sub-object of the passed config, so the children's
        /// saves and reverts act on that one shared LaybackGraphicsConfig.
        /// </summary>
        public LaybackGraphicsConfigViewModel(LaybackGraphicsConfig laybackGraphicsConfig) :
            base(DialogButtons.OkCancel)
        {
            LaybackGraphicsConfig = laybackGraphicsConfig;
            TouchdownSymbolViewModel = new SymbolEntityConfigViewModel(laybackGraphicsConfig.TouchdownSymbol);
            TouchdownTargetSymbolViewModel = new SymbolEntityConfigViewModel(laybackGraphicsConfig.TouchdownTargetSymbol);
            VesselTargetSymbolViewModel = new SymbolEntityConfigViewModel(laybackGraphicsConfig.VesselTargetSymbol);
            VesselOffsetSymbolViewModel = new SymbolEntityConfigViewModel(laybackGraphicsConfig.VesselOffsetSymbol);
            LaybackLineViewModel = new PolylineEntityConfigViewModel(laybackGraphicsConfig.LaybackLine);
            LaybackRouteViewModel = new PolylineEntityConfigViewModel(laybackGraphicsConfig.LaybackRoute);
            LayCorridorViewModel = new PolylineEntityConfigViewModel(laybackGraphicsConfig.LayCorridor);
            LaybackGuidanceGraphicsViewModel =
                new ConfigurePointToRouteCalculationGraphicsViewModel(laybackGraphicsConfig.LaybackGuidanceGraphics);
            TouchdownMonitorGraphicsViewModel =
                new ConfigurePointToRouteCalculationGraphicsViewModel(laybackGraphicsConfig.TouchdownMonitorGuidanceGraphics);
            ReferenceToMonitorGuidanceGraphicsViewModel =
                new ConfigureCalculationGraphicsViewModel(laybackGraphicsConfig.ReferenceToMonitorGuidanceGraphics);
        }
        
        /// <summary>
        /// Kept so that SaveChanges can reach the owning Layback and its guidance objects when it
        /// raises notifications.
        /// </summary>
        public LaybackGraphicsConfig LaybackGraphicsConfig { get; }
        
        public SymbolEntityConfigViewModel TouchdownSymbolViewModel { get; }
        
        public SymbolEntityConfigViewModel TouchdownTargetSymbolViewModel { get; }
        
        public SymbolEntityConfigViewModel VesselTargetSymbolViewModel { get; }
        
        public SymbolEntityConfigViewModel VesselOffsetSymbolViewModel { get; }
        
        public PolylineEntityConfigViewModel LaybackLineViewModel { get; }
        
        public PolylineEntityConfigViewModel LaybackRouteViewModel { get; }
        
        public PolylineEntityConfigViewModel LayCorridorViewModel { get; }
        
        public ConfigurePointToRouteCalculationGraphicsViewModel LaybackGuidanceGraphicsViewModel { get; }
        
        public ConfigurePointToRouteCalculationGraphicsViewModel TouchdownMonitorGraphicsViewModel { get; }
        
        public ConfigureCalculationGraphicsViewModel ReferenceToMonitorGuidanceGraphicsViewModel { get; }

        public override bool HasChanges()
        {
            // The || chain short-circuits, so the children after the first one that reports
            // changes are not asked.
            return TouchdownSymbolViewModel.HasChanges() ||
                TouchdownTargetSymbolViewModel.HasChanges() ||
                VesselTargetSymbolViewModel.HasChanges() ||
                VesselOffsetSymbolViewModel.HasChanges() ||
                LaybackLineViewModel.HasChanges() ||
                LaybackRouteViewModel.HasChanges() ||
                LayCorridorViewModel.HasChanges() ||
                LaybackGuidanceGraphicsViewModel.HasChanges() ||
                TouchdownMonitorGraphicsViewModel.HasChanges() ||
                ReferenceToMonitorGuidanceGraphicsViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            // Each child is saved only when it reports changes, so unchanged parts are left
            // untouched.
            if (TouchdownSymbolViewModel.HasChanges())
            {
                TouchdownSymbolViewModel.SaveChanges();
            }

            if (TouchdownTargetSymbolViewModel.HasChanges())
            {
                TouchdownTargetSymbolViewModel.SaveChanges();
            }
       
            if (VesselTargetSymbolViewModel.HasChanges())
            {
                VesselTargetSymbolViewModel.SaveChanges();
            }
       
            if (VesselOffsetSymbolViewModel.HasChanges())
            {
                VesselOffsetSymbolViewModel.SaveChanges();
            }
       
            if (LaybackLineViewModel.HasChanges())
            {
                LaybackLineViewModel.SaveChanges();
            }
       
            if (LaybackRouteViewModel.HasChanges())
            {
                LaybackRouteViewModel.SaveChanges();
            }
       
            if (LayCorridorViewModel.HasChanges())
            {
                LayCorridorViewModel.SaveChanges();
            }
       
            // Guidance graphics also belong to a guidance object on the Layback, which is told
            // separately so that it can pick up the new graphics.
            if (LaybackGuidanceGraphicsViewModel.HasChanges())
            {
                LaybackGuidanceGraphicsViewModel.SaveChanges();
                LaybackGraphicsConfig.Layback.LaybackGuidance.NotifyConfigChanged();
            }

            if (TouchdownMonitorGraphicsViewModel.HasChanges())
            {
                TouchdownMonitorGraphicsViewModel.SaveChanges();
                LaybackGraphicsConfig.Layback.TouchdownMonitorGuidance.NotifyConfigChanged();
            }

            if (ReferenceToMonitorGuidanceGraphicsViewModel.HasChanges())
            {
                ReferenceToMonitorGuidanceGraphicsViewModel.SaveChanges();
                LaybackGraphicsConfig.Layback.ReferenceToMonitorGuidance.NotifyConfigChanged();
            }

            // Raised on every save, even when no child had changes, so anything listening to the
            // graphics config always hears about a save.
            LaybackGraphicsConfig.NotifyConfigChanged();
        }

        public override void RevertChanges()
        {
            // Unlike SaveChanges, every child is reverted without first checking HasChanges.
            TouchdownSymbolViewModel.RevertChanges();
            TouchdownTargetSymbolViewModel.RevertChanges();
            VesselTargetSymbolViewModel.RevertChanges();
            VesselOffsetSymbolViewModel.RevertChanges();
            LaybackLineViewModel.RevertChanges();
            LaybackRouteViewModel.RevertChanges();
            LayCorridorViewModel.RevertChanges();
            LaybackGuidanceGraphicsViewModel.RevertChanges();
            TouchdownMonitorGraphicsViewModel.RevertChanges();
            ReferenceToMonitorGuidanceGraphicsViewModel.RevertChanges();
        }
    }
}
