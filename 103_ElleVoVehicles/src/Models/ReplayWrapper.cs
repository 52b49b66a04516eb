/*
 * Wraps a non-null vehicle so that replayed observations reach it through AddCrpObservation and
 * its data source is exposed; null observations are ignored.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Vehicles.Models;

public class ReplayWrapper
{
    private Vehicle vehicle;

    public ReplayWrapper(Vehicle vehicle)
    {
        if(vehicle is null)
        {
            throw new ArgumentNullException();
        }

        this.vehicle = vehicle;
    }

    public DataSource DataSource => vehicle.DataSource; 

    public void AddObservation(Observation observation)
    {
        if(observation is not null)
        {
            vehicle.AddCrpObservation(observation,true);
        }
    }
}
