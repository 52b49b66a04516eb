/*
 * Holds a second set of feature flags, readable through IConnectFeatures and settable only inside
 * this assembly.
 */
using ElleVo.Configuration.License;

namespace ElleVo.AppCore.License
{
    class ConnectFeatures : IConnectFeatures
    {
        public bool HasPlanning { get; internal set; }
        public bool HasDataCollection { get; internal set; }
        public bool HasViewData { get; internal set; }
        public bool HasCalculation { get; internal set; }
        public bool HasReporting { get; internal set; }
        public bool HasEngineering { get; internal set; }

        /// <summary>
        /// AppConfiguration.SetAsDemo calls this to turn off every flag in this class.
        /// </summary>
        public void SetAsDemo()
        {
            HasPlanning = false;
            HasDataCollection = false;
            HasViewData = false;
            HasCalculation = false;
            HasReporting = false;
            HasEngineering = false;
        }
    }
}
