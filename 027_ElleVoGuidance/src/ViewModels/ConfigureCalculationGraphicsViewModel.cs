/*
 * Builds the 2D graphics configuration dialog for a guidance calculation. The factory returns the
 * point-to-route variant for PointToRouteGuidanceGraphics and the general view model for anything
 * else. The general view model splits its work between a polyline editor over LineConfig and a
 * symbol-and-text editor over SymbolConfig. Its change, save and revert operations forward to both
 * editors.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Maps.ViewModels;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using Caliburn.Micro;
using Quaternion = System.Windows.Media.Media3D.Quaternion;
using Point3D= System.Windows.Media.Media3D.Point3D;

namespace ElleVo.Guidance.ViewModels
{
    public static class ConfigureCalculationGraphicsViewModelFactory
    {
        public static ConfigureCalculationGraphicsViewModel Create(Graphics graphics)
        {
            // The specific type is tested first; any other Graphics falls through to the general
            // dialog.
            if (graphics is PointToRouteGuidanceGraphics)
                return new ConfigurePointToRouteCalculationGraphicsViewModel(graphics as PointToRouteGuidanceGraphics);

            return new ConfigureCalculationGraphicsViewModel(graphics);
        }
    }

    public class ConfigureCalculationGraphicsViewModel : SaveableScreen
    {
        protected readonly Graphics graphics;

        public ConfigureCalculationGraphicsViewModel(Graphics graphics) : base(DialogButtons.SaveCancel)
        {
            this.graphics = graphics;
            this.LineEntityConfigViewModel = new PolylineEntityConfigViewModel(graphics.LineConfig);
            this.SymbolEntityConfigViewModel = new SymbolTextEntityConfigViewModel(graphics.SymbolConfig);
        }

        public PolylineEntityConfigViewModel LineEntityConfigViewModel
        {
            get;
            private set;
        }

        public SymbolTextEntityConfigViewModel SymbolEntityConfigViewModel
        {
            get;
            private set;
        }

        #region OVERRIDES
        public override bool HasChanges()
        {
            // Short-circuits: when the line editor reports changes, the symbol editor is not
            // asked.
            return LineEntityConfigViewModel.HasChanges() || SymbolEntityConfigViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            this.LineEntityConfigViewModel.SaveChanges();
            this.SymbolEntityConfigViewModel.SaveChanges();
        }

        public override void RevertChanges()
        {
            this.LineEntityConfigViewModel.RevertChanges();
            this.SymbolEntityConfigViewModel.RevertChanges();
        }
        #endregion
    }
}
