/*
 * Declares beacon lookup and staging, plus a disposable unit of work whose Commit persists staged
 * changes.
 */
using System;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.DataAccess
{
    public interface IBeaconRepository
    {
        Beacon GetBeaconById(Guid id);
        void AddBeacon(Beacon beacon);
    }

    public interface IUnitOfWork : IDisposable
    {
        void Commit();
    }
}
