// Stand-in for Infragistics: the XAML namespace URI that the parts' XAML uses for the chart, dock and timeline controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Charts")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Timelines")]
[assembly: XmlnsPrefix("http://schemas.infragistics.com/xaml", "ig")]
