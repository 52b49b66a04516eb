/*
 * Wraps the single exclusion-zone configuration as a shared network asset. The whole config is
 * serialized to JSON and stored as the text of a `JSON` XML element; `CreateFromXElement` reverses
 * this. `ToDTO` sends the Id and that XML text. Id and Version come straight from the config, and
 * the sync engine uses them to match and compare items.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;
using ElleVo.WatchRegions.Models;
using Newtonsoft.Json;

namespace ElleVo.WatchRegions.NetworkServices
{
  internal class ExclusionSettingsAsset : ISharedAsset, IUniqueName
  {
    private readonly LocalExclusionConfig exclusionZoneServiceConfig;

    public ExclusionSettingsAsset(LocalExclusionConfig exclusionZoneServiceConfig)
    {
      // A null config is rejected here, so every later member can read the config without checks.
      this.exclusionZoneServiceConfig = exclusionZoneServiceConfig ?? throw new ArgumentNullException();
    }
    public Guid Id => exclusionZoneServiceConfig.Id;
    public string Name => "Exclusion Zone Service";

    public string Description => "Exclusion Zone Service";

    public string Version => exclusionZoneServiceConfig.RowVersion;

    /// <summary>
    /// A new element is built from the config's current state on each read, so later edits to the
    /// config show up.
    /// </summary>
    public XElement Element => new XElement("JSON", JsonConvert.SerializeObject(exclusionZoneServiceConfig));

    public static LocalExclusionConfig CreateFromXElement(XElement element)
    {
      // Reads only the element's text value, which is the JSON that `Element` produced.
      return JsonConvert.DeserializeObject<LocalExclusionConfig>(element.Value);
    }
    public global::ElleVo.NetworkServices.DataService.AssetDTO ToDTO()
    {
      return new global::ElleVo.NetworkServices.DataService.AssetDTO { Id = Id, XmlData = Element.ToString() };
    }
  }
}
