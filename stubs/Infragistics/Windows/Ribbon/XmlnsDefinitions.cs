// Stand-in for Infragistics WPF (Ribbon): the XAML namespace that maps to the ribbon types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/Ribbon", "Infragistics.Windows.Ribbon")]
