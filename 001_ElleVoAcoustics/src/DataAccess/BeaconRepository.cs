/*
 * Reads and stages beacons on the BeaconContext owned by an AcousticEFUnitOfWork. Added beacons
 * reach the database only when that unit of work commits.
 */
using System;
using System.Linq;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.DataAccess
{
    public class BeaconRepository : IBeaconRepository
    {
        private BeaconContext _context;

        public BeaconRepository(IUnitOfWork unitOfWork)
        {
            if (unitOfWork == null)
                throw new ArgumentNullException("unitOfWork");

            // Only an AcousticEFUnitOfWork supplies a context here, and the repository then shares
            // that exact context.
            _context = (unitOfWork as AcousticEFUnitOfWork)?.Context;
        }

        public Beacon GetBeaconById(Guid id)
        {
            // Single throws if no beacon or more than one beacon has this id.
            return _context.Beacons.Where(b => b.Id == id).Single();
        }

        public void AddBeacon(Beacon beacon)
        {
            _context.Beacons.Add(beacon);
        }
    }
}
