/*
 * Gives a magnetic field connection whose calculation runs in this process, by creating and owning
 * one MagneticFieldCalculation and passing each command and most capture checks straight to it.
 * The constructor also attaches a LocalViewModelFactory for the user interface and builds the
 * calculation from the starting config. Later config changes update that same calculation object;
 * a null config is ignored. Capture checks ask the calculation, while every other Can check
 * returns true whatever the state. OnLoaded and Unload do nothing here.
 */
using ElleVo.ConnectionService.MagneticFieldConnection.NetworkServices;
using ElleVo.ConnectionService.MagneticFieldConnection.ViewModels;
using ElleVo.Framework;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Fonts;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    /// <summary>
    /// A magnetic field connection whose calculation runs on the local machine.
    /// </summary>
    internal class LocalMagneticFieldConnection : MagneticFieldConnection
    {
        /// <summary>
        /// GetSerializationTypeName returns this identifier, so changing it changes the type label
        /// this connection reports.
        /// </summary>
        internal const string SerializationTypeName = "LocalMagneticFieldConnection";

        /// <summary>
        /// Built once in the constructor and never replaced, so sensors that are already running
        /// survive config updates.
        /// </summary>
        private readonly MagneticFieldCalculation _magneticFieldCalculation;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalMagneticFieldConnection" /> class.
        /// </summary>
        public LocalMagneticFieldConnection(MagneticFieldCalculationConfig config, ILoggerFactory loggerFactory)
            : base(config, loggerFactory.CreateLogger<LocalMagneticFieldConnection>())
        {
            // The factory gets this instance before the calculation field is assigned; its
            // constructor only stores the reference and throws on null.
            ConnectionViewModelFactory = new LocalViewModelFactory(this, loggerFactory);
            // The calculation applies the config in its own constructor, so the sensor
            // calculations exist as soon as this returns.
            _magneticFieldCalculation = new MagneticFieldCalculation(config, loggerFactory);
        }

        public override bool IsLocal => true;

        internal override IMagneticFieldCalculation MagneticFieldCalculation => _magneticFieldCalculation;

        internal override string GetSerializationTypeName()
        {
            return SerializationTypeName;
        }

        /// <summary>
        /// Each call builds a new NetworkPublisher bound to this connection and the given
        /// controller.
        /// </summary>
        public override IDataLink CreateNetworkServiceClient(IWebServiceController webController)
        {
            return new NetworkPublisher(this, webController);
        }

        protected override void ApplyConfig(MagneticFieldCalculationConfig config)
        {
            // A null config leaves the calculation's current config and sensors unchanged.
            if (config == null) return;

            // Sensors are reconciled by Id, so only added, removed or changed sensors are
            // affected.
            _magneticFieldCalculation.UpdateConfig(config);
        }

        #region ILoadable Interface
        public override void OnLoaded()
        {
        }

        public override void Unload()
        {
        }
        #endregion ILoadable Interface

        // state
        public MagneticFieldConnectionState GetState(Dictionary<System.Guid, long> previousVersions)
        {
            // previousVersions maps sensor Id to the last version the caller has seen; a sensor
            // that is missing from it is queried from version 0.
            return _magneticFieldCalculation.GetState(previousVersions);
        }

        // operations
        public override async Task BeginCompensationAsync(string suffix)
        {
            // Sends go to each distinct telvalor control one at a time, in order.
            await _magneticFieldCalculation.BeginCompensationAsync(suffix);
        }

        public override bool CanBeginCompensation()
        {
            // Not tied to capture state; every command of this kind is always allowed here.
            return true;
        }

        public override Task EndCompensationAsync()
        {
            return _magneticFieldCalculation.EndCompensationAsync();
        }

        public override bool CanEndCompensation()
        {
            return true;
        }

        public override Task NewDataFileAsync(string lineNumber = null, string lineTag = null)
        {
            return _magneticFieldCalculation.NewDataFileAsync(lineNumber, lineTag);
        }

        public override bool CanNewDataFile()
        {
            return true;
        }

        public override Task NewLoggingPathAsync(string path)
        {
            return _magneticFieldCalculation.NewLoggingPathAsync(path);
        }

        public override bool CanNewLoggingPath()
        {
            return true;
        }

        public override Task SaveAsync()
        {
            return _magneticFieldCalculation.SaveAsync();
        }

        public override bool CanSave()
        {
            return true;
        }

        public override Task ResetAsync()
        {
            return _magneticFieldCalculation.ResetAsync();
        }

        public override bool CanReset()
        {
            return true;
        }

        public override Task StopAsync()
        {
            return _magneticFieldCalculation.StopAsync();
        }

        public override bool CanStop()
        {
            return true;
        }

        public override Task RestartAsync()
        {
            return _magneticFieldCalculation.RestartAsync();
        }

        public override bool CanRestart()
        {
            return true;
        }

        public override Task ReportAsync()
        {
            return _magneticFieldCalculation.ReportAsync();
        }

        public override bool CanReport()
        {
            return true;
        }

        public override Task StartCaptureAsync(string lineNumber = null, string lineTag = null)
        {
            // The calculation does nothing if it is already running, so a second start keeps the
            // first line number and tag.
            return _magneticFieldCalculation.StartCaptureAsync(lineNumber, lineTag);
        }

        public override bool CanStartCapture()
        {
            // True only while the calculation is not running.
            return _magneticFieldCalculation.CanStartCapture();
        }

        public override Task EndCaptureAsync()
        {
            return _magneticFieldCalculation.EndCaptureAsync();
        }

        public override bool CanEndCapture()
        {
            // True only while the calculation is running.
            return _magneticFieldCalculation.CanEndCapture();
        }

        public override Task ClearCaptureAsync()
        {
            return _magneticFieldCalculation.ClearCaptureAsync();
        }

        public override bool CanClearCapture()
        {
            return _magneticFieldCalculation.CanClearCapture();
        }

        public override Task SaveCaptureAsync()
        {
            // Writes one heat map file per sensor, named from the stored line number and tag.
            return _magneticFieldCalculation.SaveCaptureAsync();
        }

        public override bool CanSaveCapture()
        {
            return _magneticFieldCalculation.CanSaveCapture();
        }
    }
}
