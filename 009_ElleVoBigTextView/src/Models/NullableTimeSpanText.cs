/*
 * Presents one nullable TimeSpan in seven formats at once, each as a child text item under this
 * item's Id. UpdateData forwards the same value to every child, and each child's formatter turns
 * null into "N/A", so a missing span shows N/A in every format. UpdateData overrides the base
 * method without calling it, so only the children receive the value.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.BigTextView.Models
{
    public class NullableTimeSpanText : TextItem<TimeSpan?>
    {
        private readonly TextItem<TimeSpan?> invariantText;
        private readonly TextItem<TimeSpan?> generalText;
        private readonly TextItem<TimeSpan?> hoursText;
        private readonly TextItem<TimeSpan?> minutesText;
        private readonly TextItem<TimeSpan?> secondsText;
        private readonly TextItem<TimeSpan?> ddhhmmssText;
        private readonly TextItem<TimeSpan?> hhmmssText;

        public NullableTimeSpanText(IUniqueName item)
            : base(item)
        {
            invariantText = new TextItem<TimeSpan?>(
                UniqueName.CreateForNamespace(item.Id, "Date/Time", "Constant"),
                o =>
                    {
                        // Every formatter in this class checks for null first and returns "N/A"
                        // before touching Value.
                        if (o == null)
                        {
                            return "N/A";
                        }

                        // Constant format, which is culture-invariant: 1 day 2 h 3 min 4 s gives
                        // "1.02:03:04".
                        return o.Value.ToString("c");
                    });

            generalText = new TextItem<TimeSpan?>(
                UniqueName.CreateForNamespace(item.Id, "General", "General"),
                o =>
                    {
                        if (o == null)
                        {
                            return "N/A";
                        }

                        // General short format, which is culture-sensitive: the same span gives
                        // "1:2:03:04".
                        return o.Value.ToString("g");
                    });

            hoursText = new TextItem<TimeSpan?>(
                UniqueName.CreateForNamespace(item.Id, "hh.hhh"),
                o =>
                    {
                        if (o == null)
                        {
                            return "N/A";
                        }

                        // Total hours to three decimals, so 90 minutes gives "1.500".
                        return o.Value.TotalHours.ToString("0.000");
                    });

            minutesText = new TextItem<TimeSpan?>(
                UniqueName.CreateForNamespace(item.Id, "mm.mmm"),
                o =>
                    {
                        if (o == null)
                        {
                            return "N/A";
                        }

                        // Total minutes to three decimals, so 90 seconds gives "1.500".
                        return o.Value.TotalMinutes.ToString("0.000");
                    });

            secondsText = new TextItem<TimeSpan?>(
                UniqueName.CreateForNamespace(item.Id, "ss.sss"),
                o =>
                    {
                        if (o == null)
                        {
                            return "N/A";
                        }

                        // Total seconds to three decimals, so 1 min 2.5 s gives "62.500".
                        return o.Value.TotalSeconds.ToString("0.000");
                    });

            ddhhmmssText = new TextItem<TimeSpan?>(
                UniqueName.CreateForNamespace(item.Id, "hhmmss", "dd.hh:mm:ss"),
                o =>
                    {
                        if (o == null)
                        {
                            return "N/A";
                        }

                        // Custom format with escaped separators. dd pads days to two digits, so 1
                        // day 2 h 3 min 4 s gives "01.02:03:04". A custom TimeSpan format prints
                        // no sign.
                        return o.Value.ToString(@"dd\.hh\:mm\:ss");
                    });

            hhmmssText = new TextItem<TimeSpan?>(
                UniqueName.CreateForNamespace(item.Id, "HH:mm:ss", "HH:mm:ss"),
                o =>
                {
                    if (o == null)
                    {
                        return "N/A";
                    }

                    // Folds days into hours so the hour count can pass 24: 1 day 2 h 3 min 4 s
                    // gives "26:03:04". Math.Abs drops the sign from minutes and seconds, so -1 h
                    // 30 min gives "-1:30:00".
                    return $"{o.Value.Days * 24 + o.Value.Hours}:{Math.Abs(o.Value.Minutes):D2}:{Math.Abs(o.Value.Seconds):D2}";
                });

            AddItem(invariantText);
            AddItem(generalText);
            AddItem(hoursText);
            AddItem(minutesText);
            AddItem(secondsText);
            AddItem(ddhhmmssText);
            AddItem(hhmmssText);
        }

        /// <summary>
        /// The same value and timestamp go to all seven children.
        /// </summary>
        public override void UpdateData(TimeSpan systemTime, TimeSpan? data)
        {
            invariantText.UpdateData(systemTime, data);
            generalText.UpdateData(systemTime, data);
            hoursText.UpdateData(systemTime, data);
            minutesText.UpdateData(systemTime, data);
            secondsText.UpdateData(systemTime, data);
            ddhhmmssText.UpdateData(systemTime, data);
            hhmmssText.UpdateData(systemTime, data);
        }
    }
}
