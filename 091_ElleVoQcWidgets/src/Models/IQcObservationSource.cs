/*
 * Contract for a monitored observation source. It covers identity, data source, display and
 * warning colours, Y range and update interval. It also has XML save and load, and an Initialize,
 * Cleanup and change-notification lifecycle that TimeSeriesMonitor calls.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.QcWidgets.Models
{
    interface IQcObservationSource : ITrendLine
    {
        Guid Id { get; }

        DataSource DataSource { get; }

        string DisplayName { get; set; }

        bool Plot { get; set; }

        int Thickness { get; set; }

        Color Color { get; set; }

        double YMaximumValue { get; set; }

        double YMinimumValue { get; set; }

        Color LowWarningColor { get; set; }

        Color HighWarningColor { get; set; }

        TimeSpan UpdateInterval { get; set; }

        XElement ToXElement(XName name);

        void FromXElement(XElement element);

        void Initialize();

        void Cleanup();

        void NotifyConfigChanged();
    }
}
