// Stand-in for Infragistics WPF (DataPresenter): the XAML namespace that maps to the data presenter types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]
