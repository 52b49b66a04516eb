/*
 * Wraps one watch group's configuration as a shared network asset. The config is serialized to
 * JSON inside a `JSON` XML element, and `CreateFromXElement` reverses this. Id, Name, Description
 * and Version all come from the config.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;
using ElleVo.WatchRegions.Models;
using Newtonsoft.Json;

namespace ElleVo.WatchRegions.NetworkServices
{
  internal class WatchGroupAsset : ISharedAsset, IUniqueName
  {
    private readonly WatchGroupConfig watchGroupConfig;

    public WatchGroupAsset(WatchGroupConfig watchGroupConfig) 
    {
      // A null config is rejected, so every member can use it without checks.
      this.watchGroupConfig = watchGroupConfig ?? throw new ArgumentNullException();
    }
    public Guid Id => watchGroupConfig.Id;
    public string Name => watchGroupConfig.Name;
    public string Description => watchGroupConfig.Description;
    public string Version => watchGroupConfig.RowVersion;
    
    /// <summary>
    /// The element is rebuilt from the live config each time it is read.
    /// </summary>
    public XElement Element => new XElement("JSON", JsonConvert.SerializeObject(watchGroupConfig));

    /// <summary>
    /// Parses only the element's text, which is the JSON that `Element` wrote.
    /// </summary>
    public static WatchGroupConfig CreateFromXElement(XElement element)
    {
      return JsonConvert.DeserializeObject<WatchGroupConfig>(element.Value);
    }
    public global::ElleVo.NetworkServices.DataService.AssetDTO ToDTO()
    {
      return new global::ElleVo.NetworkServices.DataService.AssetDTO { Id = Id, XmlData = Element.ToString() };
    }
  }
}
