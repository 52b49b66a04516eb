/*
 * Wraps a Waypoint so it can be handed to the shared-asset sync as an ISharedAsset. Every property
 * reads through to the wrapped waypoint on each access, so the asset reflects later edits. Element
 * re-serializes the waypoint as a Waypoint XML element each time, and ToDTO sends only the id and
 * that XML text.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;

namespace ElleVo.Waypoints.NetworkServices
{
    internal class WaypointAsset : ISharedAsset, IUniqueName
    {
        private readonly Waypoint waypoint;

        public WaypointAsset(Waypoint waypoint)
        {
            // A null waypoint is rejected here, so every property can dereference the field
            // without further checks.
            if (waypoint == null)
            {
                throw new ArgumentNullException();
            }

            this.waypoint = waypoint;
        }

        public Guid Id => waypoint.Id;

        public string Name => waypoint.Name;

        public string Description => waypoint.Description;

        public string Version => waypoint.RowVersion;

        public XElement Element => waypoint.ToXElement("Waypoint");

        public AssetDTO ToDTO()
        {
            return new AssetDTO
            {
                Id = Id,
                XmlData = Element.ToString()
            };
        }
    }
}
