/*
 * Shows one alarm as a text item with two child lines, its alarm level and its message. Both lines
 * are refreshed on each AlarmUpdated event and given the sender's style for that level.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using System;

namespace ElleVo.Alarm.Models
{
    class AlarmTextItem : TextItem
    {
        private readonly IAlarm realTimeAlarm;
        private readonly TextItem<AlarmLevel> alarmLevelText;
        private readonly TextItem<String> messageText;

        public AlarmTextItem(IAlarm realTimeAlarm) : base(realTimeAlarm)
        {
            this.realTimeAlarm = realTimeAlarm;

            // Child names are namespaced under this item's Id, so the two lines of each alarm item
            // stay distinct.
            alarmLevelText = new TextItem<AlarmLevel>(UniqueName.CreateForNamespace(Id, "Alarm Level"),
                s => s.ToString());
            AddItem(alarmLevelText);

            messageText = new TextItem<string>(UniqueName.CreateForNamespace(Id, "Message"), s => s);
            AddItem(messageText);
            realTimeAlarm.AlarmUpdated += OnAlarmUpdated;
        }






        /// <summary>
        /// Both lines are stamped with the same system time. Styling is applied only when the
        /// sender is an IAlarm; otherwise the text changes but the previous colours and font stay.
        /// The same style goes to both lines.
        /// </summary>
        private void OnAlarmUpdated(object sender, EventArgs<IAlarmResults> e)
        {
            var now = TimeController.SystemNow;
            messageText.UpdateData(now, e.Value.Message);
            alarmLevelText.UpdateData(now, e.Value.AlarmLevel);

            if(sender is IAlarm alarm)
            {
                var style = alarm.GetStyle(e.Value.AlarmLevel);

                // The main message gets the style
                this.messageText.Foreground = style.ForegroundBrush;
                this.messageText.Background = style.BackgroundBrush;
                this.messageText.IsFlashing = style.IsFlashing;
                this.messageText.FontSize = style.FontSize;

                this.alarmLevelText.Foreground = style.ForegroundBrush;
                this.alarmLevelText.Background = style.BackgroundBrush;
                this.alarmLevelText.IsFlashing = style.IsFlashing;
                this.alarmLevelText.FontSize = style.FontSize;
            }
        }


        protected override void OnCleanup()
        {
            base.OnCleanup();

            // The handler is detached on cleanup so that a discarded item stops receiving this
            // alarm's updates.
            if (realTimeAlarm != null)
            {
                realTimeAlarm.AlarmUpdated -= OnAlarmUpdated;
            }
        }
    }
}
