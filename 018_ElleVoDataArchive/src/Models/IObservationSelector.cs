/*
 * Starts selection over given data sources at a minimum sample interval, and stops it.
 */
using System;
using System.Collections.Generic;

using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Models
{
  public interface IObservationSelector
  {
    void Start(IEnumerable<DataSource> dataSources, TimeSpan minimumSampleInterval);
    void Stop();
  }
}
