// Stand-in for Xceed.Wpf.Toolkit: maps the toolkit's XAML namespace to the controls the parts' XAML uses.
using System.Windows.Markup;

[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
