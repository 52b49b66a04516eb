/*
 * Mirrors four status flags of one observation source into cacheable boolean child data sources,
 * publishing only the flags that changed since the last call. When any flag changed, it calls the
 * source's NotifyStatusChanged.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models;

/// <summary>
/// Status of an observation source.
/// </summary>
class ObservationStatusDataSource : DataSource
{
    private readonly IObservationSource _observationSource;
    private readonly DataSource<BooleanObservation> _isUsedDataSource;
    private readonly DataSource<BooleanObservation> _isActiveDataSource;
    private readonly DataSource<BooleanObservation> _isValidDataSource;
    private readonly DataSource<BooleanObservation> _isStaleDataSource;
    /// <summary>
    /// These start as null so the first call publishes all four flags, because a bool never equals
    /// a null bool?.
    /// </summary>
    private bool? _lastIsUsed;
    private bool? _lastIsActive;
    private bool? _lastIsValid;
    private bool? _lastIsStale;

    public ObservationStatusDataSource(IObservationSource observationSource) :
        base(UniqueName.CreateForNamespace(observationSource.Id, "Status", "Status"))
    {
        if (observationSource == null) throw new ArgumentNullException();
        _observationSource = observationSource;

        _isUsedDataSource = AddCacheableChild<BooleanObservation>("IsUsed", "Is Used");
        _isActiveDataSource = AddCacheableChild<BooleanObservation>("IsActive", "Is Active");
        _isValidDataSource = AddCacheableChild<BooleanObservation>("IsValid", "Is Valid");
        _isStaleDataSource = AddCacheableChild<BooleanObservation>("IsStale", "Is Stale");
    }

    /// <summary>
    /// Returns true if anything changed.
    /// </summary>
    public bool PublishStatusChanges(TimeSpan systemTime)
    {
        // Becomes true once any flag differs from the value last published.
        var result = false;
        try
        {
            if (_observationSource.IsUsed != _lastIsUsed)
            {
                // The stored copy is updated only after publishing, so the next call compares
                // against what subscribers last saw.
                _isUsedDataSource.Publish(new BooleanObservation(systemTime, _observationSource.IsUsed));
                _lastIsUsed = _observationSource.IsUsed;
                result = true;
            }

            if (_observationSource.IsActive != _lastIsActive)
            {
                _isActiveDataSource.Publish(new BooleanObservation(systemTime, _observationSource.IsActive));
                _lastIsActive = _observationSource.IsActive;
                result = true;
            }

            if (_observationSource.IsValid != _lastIsValid)
            {
                _isValidDataSource.Publish(new BooleanObservation(systemTime, _observationSource.IsValid));
                _lastIsValid = _observationSource.IsValid;
                result = true;
            }

            if (_observationSource.IsStale != _lastIsStale)
            {
                _isStaleDataSource.Publish(new BooleanObservation(systemTime, _observationSource.IsStale));
                _lastIsStale = _observationSource.IsStale;
                result = true;
            }

            if (result)
            {
                // One call raises StatusChanged at most once, even when several flags changed
                // together. For example, if IsStale and IsActive both flip, two values are
                // published and one event fires.
                _observationSource.NotifyStatusChanged();
            }
        }
        catch (Exception ex)
        {

        }
             
        // Any exception is swallowed. The result still reports changes published before the
        // failure, but the notification may not have been sent.
        return result;
    }
}
