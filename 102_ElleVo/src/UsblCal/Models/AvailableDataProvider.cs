/*
 * Gathers the inputs a USBL calibration can choose from: vessel rigid-body calculations with their
 * position, heading, pitch/roll and elevation sources, raw USBL data sources with their offsets,
 * and beacons that have a reply address. AvailableDataProvider only holds a factory delegate and
 * runs it on every read of AvailableData, so each read builds a new snapshot. CreateLocal wires
 * that delegate to AvailableUsblCalData.CreateLocal, which pulls calculations and beacons from the
 * IoC container and data sources from the real-time observation service. VesselCalc and the
 * Helpers extensions turn those live objects into plain reference objects carrying ids, names,
 * lever arms and corrections.
 */
using Caliburn.Micro;
using ElleVo.Acoustics.IO.Usbl;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Models;
using ElleVo.Calculations;
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.UsblCal.ViewModels;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// Encapsulates data providers for a calibration
    /// </summary>
    public class AvailableDataProvider
    {
        /// <summary>
        /// Factory run on every AvailableData read; its result is never cached here.
        /// </summary>
        private readonly Func<AvailableUsblCalData> getDataFunc;

        public AvailableDataProvider(Func<AvailableUsblCalData> getDataFunc)
        {
            this.getDataFunc = getDataFunc;
        }

        public static AvailableDataProvider CreateLocal()
        {
            return new AvailableDataProvider(() => AvailableUsblCalData.CreateLocal());
        }
        public AvailableUsblCalData AvailableData
        {
            // Each access repeats the IoC and observation-service lookups, so two reads can return
            // different snapshots.
            get { return getDataFunc.Invoke(); }
        }
    }
    public class AvailableUsblCalData
    {
        public static AvailableUsblCalData CreateLocal()
        {
            var beaconService = IoC.Get<IBeaconService>();
            // Lazy query: it is enumerated once for the VesselCalc list and again inside every
            // ToUsblReference call.
            var vesselCalcs = IoC.Get<ICalculationService>().Calculations.OfType<InterpolatedRigidBodyCalc>();

            // Only raw USBL sources are offered, ordered by name.
            var usblDs = RealTimeObservationService.Instance
                .Where(d => d is UsblDataSource usd && usd.IsRaw)
                .OrderBy(i => i.Name);

            // The constructor copies each sequence into a list, so the lazy queries above are run
            // at this point.
            return new AvailableUsblCalData(
                vesselCalcs.Select(s=>new VesselCalc(s)),
                usblDs.Select(s=>Helpers.ToUsblReference(s, vesselCalcs)),
                GetBeaconCodes(beaconService.Beacons)
            );
        }

        /// <summary>
        /// Yields one entry per HPR, WSM or generic USBL beacon whose address is not blank. WSM
        /// beacons use their reply channel as the address; the others use their channel. A blank
        /// address skips the beacon, and beacons of any other type yield nothing.
        /// </summary>
        private static IEnumerable<AvailableBeaconInfo> GetBeaconCodes(IEnumerable<Beacon> beacons)
        {
            foreach (var beacon in beacons)
            {
                if (beacon is HprBeacon hpr)
                {
                    if (string.IsNullOrWhiteSpace(hpr.Channel))
                    {
                        continue;
                    }
                    yield return new AvailableBeaconInfo
                    {
                        Name = hpr.Name,
                        Address = hpr.Channel
                    };
                }
                if (beacon is WsmBeacon wsm)
                {
                    if (string.IsNullOrWhiteSpace(wsm.ReplyChannel))
                    {
                        continue;
                    }
                    yield return new AvailableBeaconInfo
                    {
                        Name = wsm.Name,
                        Address = wsm.ReplyChannel
                    };
                }

                if (beacon is GenericUsblBeacon generic)
                {
                    if (string.IsNullOrWhiteSpace(generic.Channel))
                    {
                        continue;
                    }
                    yield return new AvailableBeaconInfo
                    {
                        Name = generic.Name,
                        Address = generic.Channel
                    };
                }
            }
        }

        public AvailableUsblCalData(IEnumerable<VesselCalc> vesselCalcs, 
            IEnumerable<UsblDataSourceReference> usblSources, 
            IEnumerable<AvailableBeaconInfo> beacons)
        {
            // Copies the inputs so that later changes to the source sequences do not alter this
            // snapshot.
            VesselCalcs = new List<VesselCalc>(vesselCalcs);
            UsblSources = new List<UsblDataSourceReference>(usblSources);
            BeaconCodes = new List<AvailableBeaconInfo>(beacons);
        }
        public List<AvailableBeaconInfo> BeaconCodes { get; set; }
        public List<VesselCalc> VesselCalcs { get; set; }
        public List<UsblDataSourceReference> UsblSources { get; set; }
    }
    /// <summary>
    /// Snapshot of one vessel calculation, with its sources grouped by the kind of data they
    /// provide.
    /// </summary>
    public class VesselCalc: Common.ViewModel.BindableObject
    {
        public VesselCalc(Guid id, string name)
        {
            Id = id;
            Name = name;
            Geographic2D = new List<VesselDataSourceReference>();
            Heading = new List<VesselDataSourceReference>();
            PitchRoll = new List<VesselDataSourceReference>();
            Elevation = new List<VesselDataSourceReference>();
        }

        /// <summary>
        /// Each reference keeps the source id, name and raw data source id. Position and elevation
        /// sources add a lever arm from their configured offset, while heading and pitch/roll
        /// sources add their C-O corrections. Items are expected to be of the matching source type,
        /// because the result of each as-cast is dereferenced directly.
        /// </summary>
        public VesselCalc(InterpolatedRigidBodyCalc calc) : this(calc.Id, calc.Name)
        {
            Geographic2D.AddRange(calc.Geographic2DDataProvider.SourceItems.Select(s => new VesselDataSourceReference(s.Id)
            {
                Id = s.Id,
                Name = s.Name,
                LeverArm = new Engineering3D((s as Geographic2DSource).Configuration.Offset),
                RawDataId = s.RawDataSource.Id
            }));
            Elevation.AddRange(calc.ElevationDataProvider.SourceItems.Select(s => new VesselDataSourceReference(s.Id)
            {
                Id = s.Id,
                Name = s.Name,
                LeverArm = new Engineering3D((s as ElevationSource).Configuration.SensorOffset),
                RawDataId = s.RawDataSource.Id
            }));
            Heading.AddRange(calc.HeadingDataProvider.SourceItems.Select(s => new VesselDataSourceReference(s.Id)
            {
                Id = s.Id,
                Name = s.Name,
                HeadingCMinusO = (s as HeadingSource).Configuration.HeadingCorrection,
                RawDataId = s.RawDataSource.Id
            }));
            PitchRoll.AddRange(calc.PitchRollDataProvider.SourceItems.Select(s => new VesselDataSourceReference(s.Id)
            {
                Id = s.Id,
                Name = s.Name,
                PitchCMinusO = (s as PitchRollSource).Configuration.PitchCorrection,
                RollCMinusO = (s as PitchRollSource).Configuration.RollCorrection,
                RawDataId = s.RawDataSource.Id
            }));

        }
        public Guid Id { get; }
        public string Name { get; }
        public List<VesselDataSourceReference> Geographic2D { get; }
        public List<VesselDataSourceReference> Heading { get; }
        public List<VesselDataSourceReference> PitchRoll { get; }
        public List<VesselDataSourceReference> Elevation { get; }
    }

    internal static class Helpers
    {
        /// <summary>
        /// Carries only the id and full name, with no lever arm or offsets.
        /// </summary>
        public static VesselDataSourceReference ToReference(this DataSource ds)
        {
            return new VesselDataSourceReference(ds.Id)
            {
                Id = ds.Id,
                Name = ds.FullName
            };
        }
        /// <summary>
        /// System offsets come from the USBL head offset when the source's configuration is IUsbl,
        /// and are zero otherwise. The lever arm is the offset of the first USBL calculation,
        /// across all vessel calcs, whose data source has the same parent id as ds, and it is zero
        /// if none matches. So two sources under one parent share a lever arm.
        /// </summary>
        public static UsblDataSourceReference ToUsblReference(this DataSource ds, IEnumerable<InterpolatedRigidBodyCalc> vesselCalcs)
        {
            var v = ds.Configuration() as IUsbl;
            var usbls = vesselCalcs.SelectMany(s => s.UsblCalculations).ToList();
            var systemOffsets = v != null ? new Engineering3D(v.UsblOffsets.UsblHeadSystemOffset) : Engineering3D.Zero;
            var leverArm = (usbls.FirstOrDefault(s => s.UsblDataSource.Parent.Id == ds.Parent.Id));
            return new UsblDataSourceReference(ds.Id)
            {
                Id = ds.Id,
                Name = ds.FullName,
                SystemOffsets = systemOffsets,
                LeverArm = leverArm != null ? new Engineering3D(leverArm.Offset) : Engineering3D.Zero
            };
        }
    }
}
