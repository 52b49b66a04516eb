/*
 * Abstract base for formatters bound to a property source. Each holds its own new Guid, a display
 * name anyone can set, and a format string that only this class and its subclasses can set.
 * ToXElement writes DisplayName and, when not null, Format, while FromXElement reads back only
 * DisplayName. Format must therefore arrive another way, such as the constructor argument the
 * factory passes. ConfigChanged fires only when NotifyConfigChanged is called.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.NavViewCore.Observations;

public abstract class UnitToStringFormatter : IUnitToStringFormatter, IDataFormatter, IStringData
{
    private readonly IPropertyProvider propertySource;

    protected UnitToStringFormatter(IPropertyProvider propertySource)
    {
        Id = Guid.NewGuid();
        this.propertySource = propertySource;
    }

    public virtual XElement ToXElement(XName name)
    {
        var element = new XElement(name);
        element.Add(new XElement("DisplayName", DisplayName));
        if(Format!=null)element.Add(new XElement("Format", Format));
        return element;
    }

    public virtual void FromXElement(XElement element)
    {
        DisplayName = element.GetElementValue("DisplayName");
    }

    public Guid Id { get; protected set; }
        
    public IPropertyProvider PropertySource => propertySource;
        
    public string DisplayName { get; set; }
        
    public string Format { get; protected set; }
        
    public event EventHandler<EventArgs> ConfigChanged;
    public void NotifyConfigChanged()
    {
        ConfigChanged?.Invoke(this, EventArgs.Empty);
    }

    #region Abstract

    public abstract string CurrentString { get; }

    public abstract void Initialize();
    public abstract void Cleanup();
    public abstract void UpdateFormat(string format);

    #endregion
}
