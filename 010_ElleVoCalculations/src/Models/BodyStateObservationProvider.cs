/*
 * Bundles one identity (Id, Name, Description) with five separately settable observation
 * providers, for 2D position, elevation, heading, pitch and roll, and horizontal velocity, into a
 * single object; it holds no logic, and every property is a plain get/set with no validation.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models;

internal class BodyStateObservationProvider : IBodyStateObservationProvider, IUniqueName
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public ObservationProvider<Geographic2DObservation> Geographic2DDataProvider { get; set; }
    public ObservationProvider<ElevationObservation> ElevationDataProvider { get; set; }
    public ObservationProvider<HeadingObservation> HeadingDataProvider { get; set; }
    public ObservationProvider<PitchRollObservation> PitchRollDataProvider { get; set; }
    public ObservationProvider<VelocityHorizontalObservation> VelocityHorizontalDataProvider { get; set; }
}
