using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.MathEx.Video;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.Video.ViewModels
{
    /// <summary>
    /// Viewmodel for displaying intrinsic parameters
    /// </summary>
    internal class IntrinsicsViewModel : SaveableScreen
    {
        /// <summary>
        /// Create viewmodel from current Intrinsics
        /// </summary>
        public IntrinsicsViewModel(VideoChannel channel) : base(DialogButtons.OkCancel)
        {
            DisplayName = "Intrinsics";
            this.channel = channel;
            model = channel.Config.Calibration;
            // Working copy; the displayed values all read from it, so an import shows before it is
            // saved.
            local = new SingleCameraCalibration(model);
        }

        public Angle FovX => local.FovX;

        public Angle FovY => local.FovY;

        public Length FocalLength => local.FocalLength;

        public double PrinciplePointX => local.PrinciplePointX;

        public double PrinciplePointY => local.PrinciplePointY;


        public double AspectRatio => local.AspectRatio;

        /// <summary>
        /// Image height from which intrinsics were captured
        /// </summary>
        public int ImageHeight => local.ImageSize.Height;

        /// <summary>
        /// Image width from which intrinsics were captured
        /// </summary>
        public int ImageWidth => local.ImageSize.Width;

        /// <summary>
        /// Width & height of camera sensor (real-world distance)
        /// </summary>
        public Length SensorWidth => local.SensorWidth;

        public Length SensorHeight => local.SensorHeight;

        public double CalibrationError => local.CalibrationError;

        public double Fx => local.Fx;

        public double Fy => local.Fy;

        public double Cx => local.Cx;

        public double Cy => local.Cy;

        public double K1 => local.K1;

        public double K2 => local.K2;

        public double P1 => local.P1;

        public double P2 => local.P2;

        public double K3 => local.K3;

        public double K4 => local.K4;

        public double K5 => local.K5;

        public double K6 => local.K6;

        private RelayCommand exportCommand;

        public ICommand ExportCommand => exportCommand ?? (exportCommand = new RelayCommand(
                    param => Export(), param => CanExport()));

        /// <summary>
        /// Export intrinsics to file (user supervisor and higher only)
        /// </summary>
        private void Export()
        {
            // An empty or cancelled dialog result skips the export.
            var filename = FileHelpers.GetSaveFileName("Intrinsics XML (*.xml)|*.xml", null, "Save File");
            if (!string.IsNullOrWhiteSpace(filename))
            {
                // The file holds a dated comment followed by one element named Intrinsics, the
                // same name Import expects.
                XDocumentHelper.SaveDocument(filename, new XComment("Exported " + DateTime.Now.ToShortDateString()),
                    local.ToXElement("Intrinsics"));
            }
        }

        /// <summary>
        /// Can export only at user supervisor level or higher
        /// </summary>
        private bool CanExport()
        {
            return Security.IsSupervisor;
        }

        private RelayCommand importCommand;

        public ICommand ImportCommand => importCommand ?? (importCommand = new RelayCommand(
                    param => Import(), param => CanImport()));

        /// <summary>
        /// Import intrinsics from file (user supervisor and higher only)
        /// </summary>
        private void Import()
        {
            var filename = FileHelpers.GetOpenFileName("Intrinsics XML (*.xml)|*.xml", "Open File", "");
            // The name is rechecked for existence because the open dialog result may be empty or
            // stale.
            if (!string.IsNullOrWhiteSpace(filename) && System.IO.File.Exists(filename))
            {
                var element = XDocumentHelper.LoadDocument(filename, "Intrinsics");
                // Overwrites the working copy only; Cancel still restores the channel's
                // calibration through RevertChanges.
                local.FromXElement(element);
                Refresh();
            }
        }

        /// <summary>
        /// Can import only at user supervisor level or higher
        /// </summary>
        private bool CanImport()
        {
            return Security.IsSupervisor;
        }

        /// <summary>
        /// Check for changes
        /// </summary>
        public override bool HasChanges()
        {
            return !local.Equals(model);
        }

        /// <summary>
        /// Revert changes
        /// </summary>
        public override void RevertChanges()
        {
            local.UpdateFrom(model);
            Refresh();
        }

        /// <summary>
        /// Save changes
        /// </summary>
        public override void SaveChanges()
        {
            model.UpdateFrom(local);
            // Listeners on the channel are told after the calibration object has been updated in
            // place.
            channel.NotifyConfigChanged();
        }

        private readonly VideoChannel channel;
        private readonly SingleCameraCalibration local;
        private readonly SingleCameraCalibration model;
    }
}
