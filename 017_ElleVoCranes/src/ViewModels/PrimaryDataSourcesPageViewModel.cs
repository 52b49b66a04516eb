/*
 * Edits the crane's primary inputs: the host body-state source, the slew and boom angle sources,
 * and their two CMinusO angles. Values are read from a RealTimeCrane into local fields when it is
 * assigned, then changed through notifying properties. HasChanges compares them with the crane,
 * and SaveChanges writes them back one by one. RevertChanges reloads everything from the same
 * crane, and the candidate lists come from the observation service, filtered by source type.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Cranes.LocalizedResources;
using ElleVo.Cranes.Models;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Observations;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Cranes.ViewModels
{
  internal class PrimaryDataSourcesPageViewModel : ConfigurationPageViewModelBase
  {
     public PrimaryDataSourcesPageViewModel(RealTimeCrane realTimeCrane, 
      DialogButtons dialogButtons = DialogButtons.OkCancelApply) : base(dialogButtons)
    {
      this.DisplayName = Strings.PrimaryDataSources;
      this.RealTimeCrane = realTimeCrane;
    }

    public RealTimeCrane RealTimeCrane
    {
      get { return this.realTimeCrane; }
      // Reloads all five values even when the same crane is assigned again, which is how
      // RevertChanges discards edits; a null crane leaves the current values in place.
      set
      {
        if( this.realTimeCrane != value )
        {
          this.realTimeCrane = value;
        }

        if( this.realTimeCrane != null )
        {
          this.HostDataSource = this.realTimeCrane.HostDataSource;
          this.SlewAngleDataSource = this.realTimeCrane.SlewAngleDataSource;
          this.BoomAngleDataSource = this.realTimeCrane.BoomAngleDataSource;
          this.SlewAngleCMinusO = this.realTimeCrane.SlewAngleCMinusO;
          this.BoomAngleCMinusO = this.realTimeCrane.BoomAngleCMinusO;
        }
      }
    }

    public DataSource HostDataSource
    {
      get { return this.hostDataSource; }
      set
      {
        // The comparison uses the incoming value, but the stored value is cast with as, so a
        // source that is not a BodyStateDataSource is stored as null.
        if (value != this.hostDataSource)
        {
          this.hostDataSource = value as BodyStateDataSource;
          this.NotifyOfPropertyChange("HostDataSource");
        }
      }
    }

    public IEnumerable<DataSource> HostDataSources
    {
      get
      {
        // Queried on each read, so the list reflects the sources registered with the service at
        // that moment.
        return RealTimeObservationService.Instance.Where(d => d is BodyStateDataSource);
      }
    }

    public DataSource SlewAngleDataSource
    {
      get { return this.slewAngleDataSource; }
      set
      {
        if (value != this.slewAngleDataSource)
        {
          // As with HostDataSource, a source of any other observation type is stored as null.
          this.slewAngleDataSource = value as DataSource<AngleObservation>;
          this.NotifyOfPropertyChange("SlewAngleDataSource");
        }
      }
    }

    public DataSource BoomAngleDataSource
    {
      get { return this.boomAngleDataSource; }
      set
      {
        if (value != this.boomAngleDataSource)
        {
          this.boomAngleDataSource = value as DataSource<AngleObservation>;
          this.NotifyOfPropertyChange("BoomAngleDataSource");
        }
      }
    }

    public IEnumerable<DataSource> AngleDataSources
    {
      get
      {
        return RealTimeObservationService.Instance.Where(d => d is DataSource<AngleObservation>);
      }
    }

    public Angle SlewAngleCMinusO
    {
      get { return this.slewAngleCMinusO; }
      set
      {
        // Both CMinusO fields start as Angle.Invalid until a crane is loaded.
        if (value != this.slewAngleCMinusO)
        {
          this.slewAngleCMinusO = value;
          this.NotifyOfPropertyChange("SlewAngleCMinusO");
        }
      }
    }

    public Angle BoomAngleCMinusO
    {
      get { return this.boomAngleCMinusO; }
      set
      {
        if (value != this.boomAngleCMinusO)
        {
          this.boomAngleCMinusO = value;
          this.NotifyOfPropertyChange("BoomAngleCMinusO");
        }
      }
    }

    /// <summary>
    /// Needs a crane to be set. Each of the five values is compared with the crane's current one,
    /// so a value edited back to the original counts as no change.
    /// </summary>
    public override bool HasChanges()
    {
      return
        this.realTimeCrane.HostDataSource != this.hostDataSource ||
        this.realTimeCrane.SlewAngleDataSource != this.slewAngleDataSource ||
        this.realTimeCrane.BoomAngleDataSource != this.boomAngleDataSource ||
        this.realTimeCrane.SlewAngleCMinusO != this.slewAngleCMinusO ||
        this.realTimeCrane.BoomAngleCMinusO != this.boomAngleCMinusO;
    }

    /// <summary>
    /// Writes only the values that differ, so the crane's setters run just for edited settings.
    /// </summary>
    public override void SaveChanges()
    {
      if(this.realTimeCrane.HostDataSource != this.hostDataSource)
      {
        this.realTimeCrane.HostDataSource = this.hostDataSource;      
      }

      if( this.realTimeCrane.SlewAngleDataSource != this.slewAngleDataSource)
      {
        this.realTimeCrane.SlewAngleDataSource = this.slewAngleDataSource;
      }

      if(this.realTimeCrane.BoomAngleDataSource != this.boomAngleDataSource)
      {
        this.realTimeCrane.BoomAngleDataSource = this.boomAngleDataSource;
      }

      if(this.realTimeCrane.SlewAngleCMinusO != this.slewAngleCMinusO)
      {
        this.realTimeCrane.SlewAngleCMinusO = this.slewAngleCMinusO;
      }

      if(this.realTimeCrane.BoomAngleCMinusO != this.boomAngleCMinusO)
      {
        this.realTimeCrane.BoomAngleCMinusO = this.boomAngleCMinusO;
      }
    }

    public override void RevertChanges()
    {
      this.RealTimeCrane = this.realTimeCrane;
    }

    private RealTimeCrane realTimeCrane = null;
    private BodyStateDataSource hostDataSource = null;
    private DataSource<AngleObservation> slewAngleDataSource = null;
    private DataSource<AngleObservation> boomAngleDataSource = null;
    private Angle slewAngleCMinusO = Angle.Invalid;
    private Angle boomAngleCMinusO = Angle.Invalid;
  }
}
