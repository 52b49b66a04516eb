using ElleVo.Framework;

namespace ElleVo.Configuration.Interfaces
{
    /// <summary>
    /// A wizard page that is added when a new station is chosen on the station selection page
    /// (exported by the parts that need to configure a new station).
    /// </summary>
    public interface INewStationWizardScreen : IWizardScreen
    {
    }
}
