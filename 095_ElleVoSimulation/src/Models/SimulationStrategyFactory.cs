/*
 * Turns a strategy type name into a strategy instance, either rebuilt from saved XML or newly
 * created with starting values. Both methods compare the name against each known class's simple
 * name with case-sensitive string equality in a fixed if/else chain. Each returns null when
 * nothing matches. The XML path reads the Type attribute that SimulationStrategyBase.ToXElement
 * writes from GetType().Name, so renaming a strategy class stops older saved elements from
 * loading. The two chains cover different sets of types.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Simulation.Models
{
    public static class SimulationStrategyFactory
    {
        /// <summary>
        /// Each matched type is built by its constructor that takes the whole element. A missing
        /// Type attribute casts to null and, like an unknown name, falls through every branch, so
        /// the caller gets null rather than an exception.
        /// </summary>
        public static ISimulationStrategy FromElement(XElement element)
        {
            // The variable is typed as the base class, so every type listed here has to derive
            // from SimulationStrategyBase; Create holds only the interface.
            SimulationStrategyBase strategy = null;

            var typeName = (string)element.Attribute("Type");

            if (typeName == typeof(SimulatedGeographic2DTrajectory).Name)
            {
                strategy = new SimulatedGeographic2DTrajectory(element);
            }
            else if (typeName == typeof(SimulatedGeographic2DCircle).Name)
            {
                strategy = new SimulatedGeographic2DCircle(element);
            }
            else if (typeName == typeof(SimulatedGeographic2DEllipse).Name)
            {
                strategy = new SimulatedGeographic2DEllipse(element);
            }
            else if (typeName == typeof(SimulatedGeographic2DRouteFollow).Name)
            {
                strategy = new SimulatedGeographic2DRouteFollow(element);
            }
            else if (typeName == typeof(SimulatedNmeaPipelay).Name)
            {
                strategy = new SimulatedNmeaPipelay(element);
            }
            else if (typeName == typeof(SimulatedElevation).Name)
            {
                strategy = new SimulatedElevation(element);
            }
            else if (typeName == typeof(SimulatedHeadingRotation).Name)
            {
                strategy = new SimulatedHeadingRotation(element);
            }
            else if (typeName == typeof(SimulatedForce).Name)
            {
                strategy = new SimulatedForce(element);
            }
            else if (typeName == typeof(SimulatedUsbl).Name)
            {
                strategy = new SimulatedUsbl(element);
            }
            else if (typeName == typeof(SimulatedSuperimposedMotion).Name)
            {
                strategy = new SimulatedSuperimposedMotion(element);
            }
            else if (typeName == typeof(SimulatedAngle).Name)
            {
                strategy = new SimulatedAngle(element);
            }
            else if (typeName == typeof(SimulatedVelocityHorizontal).Name)
            {
                strategy = new SimulatedVelocityHorizontal(element);
            }
            else if (typeName == typeof(SimulatedDistance).Name)
            {
                strategy = new SimulatedDistance(element);
            }
            else if (typeName == typeof(SimulatedAngularVelocity).Name)
            {
                strategy = new SimulatedAngularVelocity(element);
            }
            else if (typeName == typeof(SimulatedImu).Name)
            {
                strategy = new SimulatedImu(element);
            }
            else if (typeName == typeof(SimulatedTotalStation).Name)
            {
                strategy = new SimulatedTotalStation(element);
            }
            else if (typeName == typeof(SimulatedUsblCal).Name)
            {
                strategy = new SimulatedUsblCal(element);
            }
            else if (typeName == typeof(SimulatedPressure).Name)
            {
                strategy = new SimulatedPressure(element);
            }
            else if (typeName == typeof(SimulatedLookupPipelay).Name)
            {
                strategy = new SimulatedLookupPipelay(element);
            }

            return strategy;
        }

        /// <summary>
        /// Builds a new, unsaved strategy of the named type with starting values. Of the nineteen
        /// types FromElement recognizes, five have no branch here (SimulatedNmeaPipelay,
        /// SimulatedAngle, SimulatedVelocityHorizontal, SimulatedDistance, SimulatedTotalStation),
        /// so asking for one of them returns null, just as an unknown name does.
        /// </summary>
        public static ISimulationStrategy Create(string typeName)
        {
            ISimulationStrategy strategy = null;

            if (typeName == typeof(SimulatedGeographic2DTrajectory).Name)
            {
                // The trajectory starts at Geographic2D.Default with zero heading and zero speed;
                // it uses the parameterless constructor, unlike the next three branches, which
                // pass a new Guid.
                strategy = new SimulatedGeographic2DTrajectory
                {
                    Heading = new Common.Units.Angle(0),
                    Speed = Common.Units.Speed.FromMetersPerSecond(0),
                    Center = Common.Coordinates.Geographic2D.Default
                };
            }
            else if (typeName == typeof(SimulatedGeographic2DCircle).Name)
            {
                // The circle starts at Geographic2D.Default with zero speed and a radius of 100 in
                // the Length.DistanceUnitOfMeasureCode unit.
                strategy = new SimulatedGeographic2DCircle(Guid.NewGuid())
                {
                    Center = Common.Coordinates.Geographic2D.Default,
                    Speed = Common.Units.Speed.FromMetersPerSecond(0),
                    Radius = new Common.Units.Length(100, Common.Units.Length.DistanceUnitOfMeasureCode)
                };
            }
            else if (typeName == typeof(SimulatedGeographic2DEllipse).Name)
            {
                // Semi-major and semi-minor axes are both 100 with zero rotation, so the new
                // ellipse starts out as a circle the same size as the circle default above.
                strategy = new SimulatedGeographic2DEllipse(Guid.NewGuid())
                {
                    Center = Common.Coordinates.Geographic2D.Default,
                    Speed = Common.Units.Speed.FromMetersPerSecond(0),
                    SemiMajorAxis = new Common.Units.Length(100, Common.Units.Length.DistanceUnitOfMeasureCode),
                    SemiMinorAxis = new Common.Units.Length(100, Common.Units.Length.DistanceUnitOfMeasureCode),
                    Rotation = Common.Units.Angle.FromDegrees(0),
                };
            }
            else if (typeName == typeof(SimulatedGeographic2DRouteFollow).Name)
            {
                // Only the speed is set here, to zero; this branch gives no center or route.
                strategy = new SimulatedGeographic2DRouteFollow(Guid.NewGuid())
                {
                    Speed = Common.Units.Speed.FromMetersPerSecond(0)
                };
            }
            else if (typeName == typeof(SimulatedElevation).Name)
            {
                // Elevation receives a new Guid; this branch and the ones after it set no
                // properties and leave each type's own constructor defaults.
                strategy = new SimulatedElevation(Guid.NewGuid());
            }
            else if (typeName == typeof(SimulatedHeadingRotation).Name)
            {
                strategy = new SimulatedHeadingRotation();
            }
            else if (typeName == typeof(SimulatedForce).Name)
            {
                strategy = new SimulatedForce();
            }
            else if (typeName == typeof(SimulatedUsbl).Name)
            {
                strategy = new SimulatedUsbl();
            }
            else if (typeName == typeof(SimulatedSuperimposedMotion).Name)
            {
                strategy = new SimulatedSuperimposedMotion();
            }
            else if (typeName == typeof(SimulatedAngularVelocity).Name)
            {
                strategy = new SimulatedAngularVelocity();
            }
            else if (typeName == typeof(SimulatedImu).Name)
            {
                strategy = new SimulatedImu();
            }
            else if (typeName == typeof(SimulatedUsblCal).Name)
            {
                strategy = new SimulatedUsblCal();
            }
            else if (typeName == typeof(SimulatedPressure).Name)
            {
                strategy = new SimulatedPressure();
            }
            else if (typeName == typeof(SimulatedLookupPipelay).Name)
            {
                strategy = new SimulatedLookupPipelay();
            }

            // Names that match no branch reach here with strategy still null.
            return strategy;
        }
    }
}
