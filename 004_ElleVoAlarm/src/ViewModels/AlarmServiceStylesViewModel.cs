/*
 * Groups the style editors for the Ok, Warning and Error alarm levels in one Ok/Cancel dialog and
 * forwards change detection, saving and reverting to each of the three editors.
 */
using ElleVo.Alarm.LocalizedResources;
using ElleVo.Alarm.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;

namespace ElleVo.Alarm.ViewModels
{
    internal class AlarmServiceStylesViewModel : SaveableScreen
    {
        public AlarmServiceStylesViewModel(AlarmService alarmService) : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            // Each editor wraps the service's style for its level, taken by indexing Styles with
            // that level.
            OkStyleViewModel = new AlarmStyleViewModel(alarmService.Styles[AlarmLevel.Ok]);
            WarningStyleViewModel = new AlarmStyleViewModel(alarmService.Styles[AlarmLevel.Warning]);
            ErrorStyleViewModel = new AlarmStyleViewModel(alarmService.Styles[AlarmLevel.Error]);
        }

        public AlarmStyleViewModel OkStyleViewModel { get; set; }
        public AlarmStyleViewModel WarningStyleViewModel { get; set; }
        public AlarmStyleViewModel ErrorStyleViewModel { get; set; }

        public override bool HasChanges()
        {
            // Stops at the first editor that reports changes.
            return OkStyleViewModel.HasChanges() || WarningStyleViewModel.HasChanges() || ErrorStyleViewModel.HasChanges();
        }

        public override void SaveChanges()
        {
            // All three editors are saved, whether or not each one changed.
            OkStyleViewModel.SaveChanges();
            WarningStyleViewModel.SaveChanges();
            ErrorStyleViewModel.SaveChanges();
        }

        public override void RevertChanges()
        {
            OkStyleViewModel.RevertChanges();
            WarningStyleViewModel.RevertChanges();
            ErrorStyleViewModel.RevertChanges();
        }
    }
}
