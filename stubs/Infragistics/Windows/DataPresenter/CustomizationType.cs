// Stand-in for Infragistics WPF (DataPresenter): which customisations of a data presenter are saved or loaded.
using System;

namespace Infragistics.Windows.DataPresenter;

[Flags]
public enum CustomizationType
{
    None = 0,
    Structure = 1,
}
