/*
 * Adapts an AIS target to the IVehicle contract used for SimOps, passing name, description, MMSI,
 * 2D geometry, position and heading straight through from the target. It reports no offsets or
 * anchors and a fixed priority of 10. Its Id is computed from the target's Id and a fixed
 * namespace Guid, so the same AIS target always yields the same vehicle Id.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.SimOps;
using ElleVo.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;

namespace ElleVo.Ais.Models.SimOps
{
    /// <summary>
    /// Lightweight interface to vehicle-like ships
    /// </summary>
    internal class SimOpsVehicle : IVehicle
    {
        private static readonly Guid SimOpsNamespace = new Guid("{98A4CEA7-06D6-4606-B7B0-B0C9AFEACA52}");

        public SimOpsVehicle(IAisTarget aisTarget)
        {
            AisTarget = aisTarget;
        }

        private IAisTarget AisTarget { get; }

        /// <summary>
        /// Returns the unique AIS ID combined
        /// with SimOps namespace.
        /// This is a deterministic combination,
        /// with known namespace, and a known uniqueid
        /// </summary>
        public Guid Id
        {
            // The Id is recomputed on every read rather than stored.
            get { return GuidHelpers.Combine(AisTarget.Id, SimOpsNamespace); }
        }

        public string Name
        {
            get { return AisTarget.Name; }
        }

        public string Description
        {
            get { return AisTarget.Description; }
        }

        public int Mmsi
        {
            // The uint is cast to int, which in an unchecked context turns a value above
            // 2,147,483,647 into a negative number.
            get { return (int)AisTarget.Mmsi; }
        }

        public int Priority
        {
            get { return 10; }
        }

        public IReadOnlyList<Common.Cad.AutoCadEntity> GetGeometry2DEntities(IProjectedCrs crs)
        {
            // Returns null when the target has no static config.
            return AisTarget.AisStaticConfig?.ObjectGraphics2D.GetTransformedEntities(crs);
        }

        public IReadOnlyList<IReferenceOffset> Offsets
        {
            // A new empty list is returned on each read.
            get { return new List<IReferenceOffset>(); }
        }

        public IReadOnlyList<IAnchor> Anchors
        {
            get { return new List<IAnchor>(); }
        }

        public Geographic2D Geographic2D
        {
            // Falls back to Geographic2D.Default when the target has no dynamic data, just as
            // Heading falls back to Angle.Empty.
            get { return AisTarget.DynamicData?.WorkingGeographic2D ?? Geographic2D.Default; }
        }

        public Angle Heading
        {
            get { return AisTarget.DynamicData?.HeadingOrCourse ?? Angle.Empty; }
        }
    }
}
