/*
 * Backs a small 'Create Region' dialog that collects a name, a polygon-or-line region type and a
 * buffer distance, starting from 'Region', Polygon and 10 metres. Ok and Cancel close the screen
 * with true or false as the dialog result, and the caller reads the properties afterwards.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Maps.ViewModels;
using ElleVo.WatchRegions.Models;
using System;
using System.Collections.Generic;
using Length = ElleVo.Common.Units.Length;

namespace ElleVo.WatchRegions.ViewModels
{
  internal sealed class RegionFromCoordinatesViewModel : Screen
  {
    public RegionFromCoordinatesViewModel()
    {
      this.DisplayName = "Create Region";
      Name = "Region";
      BufferDistance = Length.FromMetres(10.0);
      SelectedRegionType = RegionType.Polygon;
    }

    /// <summary>
    /// Yields a new sequence on each read; the string in each pair is the label shown for that
    /// RegionType.
    /// </summary>
    public IEnumerable<Tuple<RegionType, string>> RegionTypes
    {
      get
      {
        yield return Tuple.Create(RegionType.Polygon, "Polygon");
        yield return Tuple.Create(RegionType.Line, "Line");
      }
    }

    private string name;
    public string Name
    {
      get => name;
      // These setters notify on every assignment, even when the value is unchanged.
      set
      {
        name = value;
        NotifyOfPropertyChange("Name");
      }
    }

    private RegionType selectedRegionType;
    public RegionType SelectedRegionType
    {
      get => selectedRegionType;
      set
      {
        selectedRegionType = value;
        NotifyOfPropertyChange("SelectedRegionType");
      }
    }

    private Length bufferDistance;
    public Length BufferDistance
    {
      get => bufferDistance;
      set
      {
        bufferDistance = value;
        NotifyOfPropertyChange("BufferDistance");
      }
    }


    public void Ok()
    {
      TryClose(true);
    }

    public void Cancel()
    {
      TryClose(false);
    }
  }
}
