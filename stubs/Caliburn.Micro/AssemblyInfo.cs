// Stand-in for Caliburn.Micro 3.x: assembly attributes (the XAML namespace "http://www.caliburnproject.org").
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsPrefix("http://www.caliburnproject.org", "cal")]
