/*
 * Combines the AIS data settings and the display settings in one dialog that owns the buttons,
 * while both child screens are built with no buttons of their own. It reports changes if either
 * child has any. Save and revert go to the data screen first, then to the graphics screen.
 */
using Caliburn.Micro;
using ElleVo.Ais.Models;
using ElleVo.Framework;

namespace ElleVo.Ais.ViewModels
{
    internal class AisMasterConfigurationViewModel : SaveableScreen
    {
        public AisMasterConfigurationViewModel(IAisService aisService, AisDataService dataService, DialogButtons buttons = DialogButtons.OK | DialogButtons.Apply | DialogButtons.Cancel) : base(buttons)
        {
            DisplayName = "Ais Configuration";
            GraphicsConfig = new AisDisplayServiceViewModel(aisService, DialogButtons.None);
            DataConfig = new AisDataServiceViewModel(dataService, DialogButtons.None);
        }

        public AisDataServiceViewModel DataConfig { get; }

        public AisDisplayServiceViewModel GraphicsConfig { get; }

        /// <summary>
        /// Short-circuits: when the data screen reports changes, the graphics screen is not asked.
        /// </summary>
        public override bool HasChanges()
        {
            if (DataConfig.HasChanges())
            {
                return true;
            }

            if (GraphicsConfig.HasChanges())
            {
                return true;
            }

            return false;
        }

        public override void SaveChanges()
        {
            DataConfig.SaveChanges();
            GraphicsConfig.SaveChanges();
        }

        public override void RevertChanges()
        {
            DataConfig.RevertChanges();
            GraphicsConfig.RevertChanges();
        }
    }
}
