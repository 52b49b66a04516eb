/*
 * Edits one sheave/hook pair: its name, its reference-point offset and, for realtime hooks, the
 * payout source and its CMinusO length. Assigning the SheaveHook loads these into local fields
 * through RevertChanges, and the properties raise change notifications as they are edited.
 * HasChanges compares them with the model and SaveChanges writes them back. The payout fields are
 * only loaded, compared and saved when the pair has a RealtimeHook.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Cranes.ViewModels
{
  internal class SheaveHookViewModel : ViewModelBase
  {
    public SheaveHookViewModel(SheaveHook sheaveHook)
    {
      if (sheaveHook == null)
      {
        throw new ArgumentNullException();
      }

      this.SheaveHook = sheaveHook;
    }

    public SheaveHook SheaveHook
    {
      get { return this.sheaveHook; }
      protected set
      {
        // Loading happens only when the reference changes to a non-null value; the constructor has
        // already rejected null.
        if (this.sheaveHook != value)
        {
          this.sheaveHook = value;
          if (this.sheaveHook != null)
          {
            this.RevertChanges();
          }
        }
      }
    }

    public string Name
    {
      get { return this.name; }
      set
      {
        if (value != this.name)
        {
          this.name = value;
          this.RaisePropertyChanged("Name");
        }
      }
    }

    public Engineering3D Offset
    {
      get { return this.offset; }
      set
      {
        if (value != this.offset)
        {
          this.offset = value;
          this.RaisePropertyChanged("Offset");
        }
      }
    }

    public IEnumerable<DataSource> PayoutDataSources
    {
      get
      {
        // None comes first so the page can offer no payout source, followed by every distance
        // source registered with the observation service.
        yield return DataSource<DistanceObservation>.None;
        foreach (DataSource dataSource in RealTimeObservationService.Instance.Where(d => d is DataSource<DistanceObservation>))
        {
          yield return dataSource;
        }
      }
    }

    public DataSource PayoutDataSource
    {
      get { return this.payoutDataSource; }
      set
      {
        if (value != this.payoutDataSource)
        {
          // A source that is not a distance source is stored as null.
          this.payoutDataSource = value as DataSource<DistanceObservation>;
          this.RaisePropertyChanged("PayoutDataSource");
        }
      }
    }

    public Length PayoutCMinusO
    {
      get { return this.payoutCMinusO; }
      set
      {
        if (value != this.payoutCMinusO)
        {
          this.payoutCMinusO = value;
          this.RaisePropertyChanged("PayoutCMinusO");
        }
      }
    }

    /// <summary>
    /// A differing name or offset always counts; payout settings only count when a RealtimeHook
    /// exists.
    /// </summary>
    public bool HasChanges()
    {
      return this.sheaveHook.CraneSheave.Name != this.name || 
        this.sheaveHook.CraneSheave.SheaveRefPointOffsets != this.offset ||
        (this.sheaveHook.RealtimeHook != null &&
          (this.sheaveHook.RealtimeHook.PayoutDataSource != this.payoutDataSource ||
          this.sheaveHook.RealtimeHook.PayOutCMinusO != this.payoutCMinusO));
    }

    public void SaveChanges()
    {
      // All fields are written together once any one differs. The hook's name follows the
      // sheave's: a sheave named S1 gives a hook named S1-Hook.
      if (this.HasChanges())
      {
        this.sheaveHook.CraneSheave.Name = this.Name;
        this.sheaveHook.CraneSheave.CraneHook.Name = this.Name + "-Hook";
        // A new Engineering3D is stored so the sheave and this editor do not hold the same
        // instance.
        this.sheaveHook.CraneSheave.SheaveRefPointOffsets = new Engineering3D(this.offset);

        if (this.sheaveHook.RealtimeHook != null)
        {
          this.sheaveHook.RealtimeHook.PayoutDataSource = this.payoutDataSource;
          this.sheaveHook.RealtimeHook.PayOutCMinusO = this.payoutCMinusO;
        }
      }
    }

    public void RevertChanges()
    {
      this.Name = this.sheaveHook.CraneSheave.Name;
      // Built anew for the same reason, so the editor does not share the sheave's instance.
      this.Offset = new Engineering3D(this.sheaveHook.CraneSheave.SheaveRefPointOffsets);

      if (this.sheaveHook.RealtimeHook != null)
      {
        this.PayoutDataSource = this.sheaveHook.RealtimeHook.PayoutDataSource;
        this.PayoutCMinusO = this.sheaveHook.RealtimeHook.PayOutCMinusO;
      }
    }

    SheaveHook sheaveHook;
    string name;
    Engineering3D offset;
    DataSource<DistanceObservation> payoutDataSource;
    Length payoutCMinusO;
  }
}
