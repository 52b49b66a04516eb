/*
 * Contract for calculations: an output data source, display colour and text item, a view model
 * factory, XML save and config apply, and a config-changed event raised through
 * NotifyConfigChanged.
 */
using System;
using System.Xml.Linq;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public interface ICalculation: IUniqueName, ILoadable
    {
        DataSource DataSource { get; }

        System.Windows.Media.Color Color { get; set; }
        TextItem TextItem { get; }
        ICalculationViewModelFactory ViewModelFactory { get; }

        XElement ToXElement(XName name);
        void ApplyConfig(XElement element);

        event EventHandler ConfigChanged;
        void NotifyConfigChanged();
    }
}
