/*
 * Mirrors an alarm hierarchy as a tree of text items: a nested hierarchical alarm becomes another
 * AlarmServiceTextItem and any other alarm becomes an AlarmTextItem. The Added and Removed events
 * keep the children in step until cleanup unsubscribes.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using System;
using System.Linq;

namespace ElleVo.Alarm.Models
{
    class AlarmServiceTextItem : AlarmTextItem
    {
        private readonly IHiearchAlarm alarmService;

        public AlarmServiceTextItem(IHiearchAlarm alarmService) : base(alarmService)
        {
            this.alarmService = alarmService;

            alarmService.Added += OnAdded;
            alarmService.Removed += OnRemoved;

            foreach (var alarm in alarmService.Items)
            {
                AddAlarmTextItem(alarm);
            }
        }


        private void AddAlarmTextItem(IAlarm rta)
        {
            // The hierarchical case is checked first, so a hierarchical alarm gets a nested
            // subtree instead of a flat line.
            if (rta is IHiearchAlarm ha)
            {
                AddHierarchicalAlarmTextItem(ha);
                return;
            }
            AddItem(new AlarmTextItem(rta));
        }

        private void AddHierarchicalAlarmTextItem(IHiearchAlarm ha)
        {
            AddItem(new AlarmServiceTextItem(ha));
        }


        protected override void OnCleanup()
        {
            base.OnCleanup();

            alarmService.Added -= OnAdded;
            alarmService.Removed -= OnRemoved;
        }

        private void OnAdded(object sender, EventArgs<IAlarm> e)
        {
            AddAlarmTextItem(e.Value);
        }

        private void OnRemoved(object sender, EventArgs<IAlarm> e)
        {
            // Only direct children are searched, matched by Id. An id with no matching child is
            // ignored.
            var matching = Children.FirstOrDefault(s => s.Id == e.Value.Id);
            if (matching != null)
            {
                RemoveItem(matching);
            }
        }
    }
}
