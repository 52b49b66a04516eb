// Stand-in for Infragistics: maps the spreadsheet control's namespace to the XAML namespace URI that the parts' XAML uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Grids")]
