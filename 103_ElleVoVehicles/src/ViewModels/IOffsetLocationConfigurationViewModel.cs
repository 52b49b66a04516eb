/*
 * Exposes a CanSave flag alongside Save for offset location configuration.
 */
#region Using Directives


#endregion

namespace ElleVo.Vehicles.ViewModels
{
    public interface IOffsetLocationConfigurationViewModel
    {
        bool CanSave { get; }

        void Save();
    }
}
