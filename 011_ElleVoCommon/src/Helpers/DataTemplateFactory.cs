using System.Windows;
using System.Windows.Markup;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Builds data templates from XAML text written in code, such as chart marker templates.
/// </summary>
public static class DataTemplateFactory
{
    /// <summary>
    /// Parses a &lt;DataTemplate&gt; given as XAML. The text needs no xmlns declarations: the WPF
    /// presentation namespace is the default and "x:" is the XAML namespace.
    /// </summary>
    public static DataTemplate CreateDataTemplate(string xaml)
    {
        var context = new ParserContext();
        context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
        context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
        return (DataTemplate)XamlReader.Parse(xaml, context);
    }
}
